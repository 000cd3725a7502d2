/*
 * Stand-in for the analysis web service, which can't be had here. It serves the same contract as
 * AIPostLib.AIPostWS.AIPostWSSoap and answers from what it holds: the users read from users.txt,
 * a log of the uploads, the requests waiting for analysis and the finished results. Its
 * "analysis" turns each waiting request into a finished result that holds the uploaded image,
 * once the request count has been reported. The licence list is a purchase: every user starts
 * with an empty one, and nothing here grants one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using AIPostLib.AIPostWS;

namespace AIPostWS
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
	public class AIPostWSService : AIPostWSSoap
	{
		public class Account
		{
			public string Password;
			public UserData Data = new UserData();
			public List<LogData> Log = new List<LogData>();
			public List<FileData> Requests = new List<FileData>();
			public List<FileData> Results = new List<FileData>();
		}

		public Dictionary<string, Account> Users = new Dictionary<string, Account>();

		/// <summary>
		/// Reads "ID,password,limit,mail1,mail2,mail3" lines; lines starting with # are comments.
		/// </summary>
		public AIPostWSService(string UsersFile)
		{
			foreach (string line in File.ReadAllLines(UsersFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
			{
				string[] f = line.Split(',').Concat(Enumerable.Repeat(string.Empty, 6)).ToArray();
				Users[f[0]] = new Account { Password = f[1], Data = new UserData { LimitCount = int.Parse(f[2]), MailAddress1 = f[3], MailAddress2 = f[4], MailAddress3 = f[5] } };
			}
		}

		private Account Find(string UserID, string Password)
		{
			Account account;
			return Users.TryGetValue(UserID ?? string.Empty, out account) && (Password == null || account.Password == Password) ? account : null;
		}

		public int Login(string UserID, string Password, string PId, string PCN, out UserData Data)
		{
			Account account = Find(UserID, Password ?? string.Empty);
			Data = account == null ? new UserData() : account.Data;
			return account == null ? 0 : 1;
		}

		public int LoginPC(string UserID, string PId, string PCN, out UserData Data)
		{
			Account account = Find(UserID, null);
			Data = account == null ? new UserData() : account.Data;
			return account == null ? 0 : 1;
		}

		public int ChangePassword(string UserID, string Password, string NewPassword)
		{
			Account account = Find(UserID, Password ?? string.Empty);
			if (account == null || string.IsNullOrEmpty(NewPassword))
			{
				return 0;
			}
			account.Password = NewPassword;
			return 1;
		}

		public int ChangeLimit(string UserID, string Password, int LimitCount, string AlertMail1, string AlertMail2, string AlertMail3)
		{
			Account account = Find(UserID, Password ?? string.Empty);
			if (account == null)
			{
				return 0;
			}
			account.Data.LimitCount = LimitCount;
			account.Data.MailAddress1 = AlertMail1;
			account.Data.MailAddress2 = AlertMail2;
			account.Data.MailAddress3 = AlertMail3;
			return 1;
		}

		public int GetLogThisMonthCount(string UserID, string Password, out LogCount[] CRs) { return CountMonth(UserID, Password, 0, out CRs); }
		public int GetLogOneMonthAgoCount(string UserID, string Password, out LogCount[] CRs) { return CountMonth(UserID, Password, 1, out CRs); }
		public int GetLogTwoMonthAgoCount(string UserID, string Password, out LogCount[] CRs) { return CountMonth(UserID, Password, 2, out CRs); }

		/// <summary>
		/// Counts the user's uploads per type in the calendar month MonthsAgo months before this one.
		/// </summary>
		private int CountMonth(string UserID, string Password, int MonthsAgo, out LogCount[] CRs)
		{
			CRs = new LogCount[0];
			Account account = Find(UserID, Password ?? string.Empty);
			if (account == null)
			{
				return 0;
			}
			DateTime month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-MonthsAgo);
			CRs = account.Log.Where(l => l.AIDate >= month && l.AIDate < month.AddMonths(1))
				.GroupBy(l => l.FilType).Select(g => new LogCount { FilType = g.Key, Count = g.Sum(l => l.Count) }).ToArray();
			return 1;
		}

		public int GetLogData(string UserID, string Password, out LogData[] Data)
		{
			Account account = Find(UserID, Password ?? string.Empty);
			Data = account == null ? new LogData[0] : account.Log.ToArray();
			return account == null ? 0 : 1;
		}

		public int TestMail(string UserID, string Password, string MailAddress)
		{
			if (Find(UserID, Password ?? string.Empty) == null || string.IsNullOrEmpty(MailAddress))
			{
				return 0;
			}
			Console.WriteLine("To: {0}\r\nSubject: AIポスト テストメール\r\n\r\n{1} さんのテストメールです。", MailAddress, UserID);
			return 1;
		}

		/// <summary>
		/// Reports the waiting and finished counts, then analyses what was waiting.
		/// </summary>
		public int GetRequestCount(string UserID, string PId, string PCN, out int RequestCount, out int CompleteCount)
		{
			RequestCount = CompleteCount = 0;
			Account account = Find(UserID, null);
			if (account == null)
			{
				return 0;
			}
			RequestCount = account.Requests.Count;
			CompleteCount = account.Results.Count;
			account.Results.AddRange(account.Requests);
			account.Requests.Clear();
			return 1;
		}

		public int Upload(string UserID, string PId, string PCN, FileData Data)
		{
			Account account = Find(UserID, null);
			if (account == null || Data == null || Data.FileBinary == null)
			{
				return 0;
			}
			Data.ImageGUID = Guid.NewGuid().ToString();
			account.Requests.Add(Data);
			account.Log.Add(new LogData { AIDate = DateTime.Now, FilType = "LICENSE_" + Data.FileType, FilePath = Data.FilePath, Count = 1 });
			return 1;
		}

		/// <summary>
		/// Hands out the user's oldest finished result.
		/// </summary>
		public int Download(string UserID, string PId, string PCN, out FileData Data)
		{
			Account account = Find(UserID, null);
			Data = account == null ? null : account.Results.FirstOrDefault();
			return Data == null ? 0 : 1;
		}

		public int DownloadComplete(string UserID, string PId, string PCN, string ImageGuid)
		{
			Account account = Find(UserID, null);
			return account != null && account.Results.RemoveAll(r => r.ImageGUID == ImageGuid) > 0 ? 1 : 0;
		}

		/// <summary>
		/// Serves this instance at http://127.0.0.1:Port/AIPostWS.asmx.
		/// </summary>
		public ServiceHost Open(int Port)
		{
			ServiceHost host = new ServiceHost(this);
			host.AddServiceEndpoint(typeof(AIPostWSSoap), new BasicHttpBinding { MaxReceivedMessageSize = 20971520 }, string.Format("http://127.0.0.1:{0}/AIPostWS.asmx", Port));
			host.Open();
			return host;
		}

		/// <summary>
		/// AIPostWS.exe [port]: serves the users in users.txt beside it until stopped.
		/// </summary>
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			new AIPostWSService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt")).Open(port);
			Console.WriteLine("AIPostWS stand-in: http://127.0.0.1:{0}/AIPostWS.asmx", port);
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
	}
}
