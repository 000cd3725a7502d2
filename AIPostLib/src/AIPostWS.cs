/*
 * Client of the analysis web service (AIPostWS.asmx), written by hand in the form a service
 * reference generates: the data classes, the service contract and the ClientBase client.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace AIPostLib.AIPostWS
{
	/// <summary>
	/// Each data class uses the tempuri.org namespace, and it must match the service's for fields
	/// to bind. UserData carries the limit, three mail addresses and the license list that Login
	/// and LoginPC return.
	/// </summary>
	[DataContract(Namespace = "http://tempuri.org/")]
	public class UserData
	{
		[DataMember] public int LimitCount;
		[DataMember] public string MailAddress1;
		[DataMember] public string MailAddress2;
		[DataMember] public string MailAddress3;
		/// <summary>
		/// The initializer runs only for instances made with new. DataContractSerializer builds
		/// objects without running it, so a reply without this element can leave it null.
		/// </summary>
		[DataMember] public List<string> LicenseList = new List<string>();
	}

	/// <summary>
	/// One file type and its count. The three monthly count operations each return an array of
	/// these.
	/// </summary>
	[DataContract(Namespace = "http://tempuri.org/")]
	public class LogCount
	{
		[DataMember] public string FilType;
		[DataMember] public int Count;
	}

	/// <summary>
	/// One analysis entry. GetLogData returns an array of these.
	/// </summary>
	[DataContract(Namespace = "http://tempuri.org/")]
	public class LogData
	{
		[DataMember] public DateTime AIDate;
		[DataMember] public string FilType;
		[DataMember] public string FilePath;
		[DataMember] public int Count;
	}

	/// <summary>
	/// Holds a file's type, path, raw bytes and ImageGUID. Upload sends it, Download receives it,
	/// and DownloadComplete takes an ImageGuid string.
	/// </summary>
	[DataContract(Namespace = "http://tempuri.org/")]
	public class FileData
	{
		[DataMember] public string FileType;
		[DataMember] public string FilePath;
		[DataMember] public byte[] FileBinary;
		[DataMember] public string ImageGUID;
	}

	/// <summary>
	/// Every operation returns an int result code, with its data in out parameters.
	/// </summary>
	[ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "AIPostWS.AIPostWSSoap")]
	public interface AIPostWSSoap
	{
		/// <summary>
		/// Login and the other operations up to TestMail take the user's Password. LoginPC and the
		/// later operations take PId and PCN in its place.
		/// </summary>
		[OperationContract] int Login(string UserID, string Password, string PId, string PCN, out UserData Data);
		[OperationContract] int ChangePassword(string UserID, string Password, string NewPassword);
		[OperationContract] int ChangeLimit(string UserID, string Password, int LimitCount, string AlertMail1, string AlertMail2, string AlertMail3);
		/// <summary>
		/// The three count operations differ only in name and return the same LogCount array shape.
		/// </summary>
		[OperationContract] int GetLogThisMonthCount(string UserID, string Password, out LogCount[] CRs);
		[OperationContract] int GetLogOneMonthAgoCount(string UserID, string Password, out LogCount[] CRs);
		[OperationContract] int GetLogTwoMonthAgoCount(string UserID, string Password, out LogCount[] CRs);
		[OperationContract] int GetLogData(string UserID, string Password, out LogData[] Data);
		[OperationContract] int TestMail(string UserID, string Password, string MailAddress);
		[OperationContract] int LoginPC(string UserID, string PId, string PCN, out UserData Data);
		/// <summary>
		/// The two counts come back as separate out parameters beside the int result.
		/// </summary>
		[OperationContract] int GetRequestCount(string UserID, string PId, string PCN, out int RequestCount, out int CompleteCount);
		[OperationContract] int Upload(string UserID, string PId, string PCN, FileData Data);
		[OperationContract] int Download(string UserID, string PId, string PCN, out FileData Data);
		[OperationContract] int DownloadComplete(string UserID, string PId, string PCN, string ImageGuid);
	}

	/// <summary>
	/// Each member forwards to ClientBase's Channel, so every call is a service round trip.
	/// ClientBase is IDisposable, and the caller that creates the client is responsible for closing
	/// it.
	/// </summary>
	public class AIPostWSSoapClient : ClientBase<AIPostWSSoap>, AIPostWSSoap
	{
		/// <summary>
		/// The binding and address are supplied in code, so this constructor does not look up an
		/// endpoint by the contract's ConfigurationName.
		/// </summary>
		public AIPostWSSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
		{
		}

		public int Login(string UserID, string Password, string PId, string PCN, out UserData Data) { return Channel.Login(UserID, Password, PId, PCN, out Data); }
		public int ChangePassword(string UserID, string Password, string NewPassword) { return Channel.ChangePassword(UserID, Password, NewPassword); }
		public int ChangeLimit(string UserID, string Password, int LimitCount, string AlertMail1, string AlertMail2, string AlertMail3) { return Channel.ChangeLimit(UserID, Password, LimitCount, AlertMail1, AlertMail2, AlertMail3); }
		public int GetLogThisMonthCount(string UserID, string Password, out LogCount[] CRs) { return Channel.GetLogThisMonthCount(UserID, Password, out CRs); }
		public int GetLogOneMonthAgoCount(string UserID, string Password, out LogCount[] CRs) { return Channel.GetLogOneMonthAgoCount(UserID, Password, out CRs); }
		public int GetLogTwoMonthAgoCount(string UserID, string Password, out LogCount[] CRs) { return Channel.GetLogTwoMonthAgoCount(UserID, Password, out CRs); }
		public int GetLogData(string UserID, string Password, out LogData[] Data) { return Channel.GetLogData(UserID, Password, out Data); }
		public int TestMail(string UserID, string Password, string MailAddress) { return Channel.TestMail(UserID, Password, MailAddress); }
		public int LoginPC(string UserID, string PId, string PCN, out UserData Data) { return Channel.LoginPC(UserID, PId, PCN, out Data); }
		public int GetRequestCount(string UserID, string PId, string PCN, out int RequestCount, out int CompleteCount) { return Channel.GetRequestCount(UserID, PId, PCN, out RequestCount, out CompleteCount); }
		/// <summary>
		/// The whole FileBinary travels in one message, so the binding's message size limits also
		/// limit the file size.
		/// </summary>
		public int Upload(string UserID, string PId, string PCN, FileData Data) { return Channel.Upload(UserID, PId, PCN, Data); }
		public int Download(string UserID, string PId, string PCN, out FileData Data) { return Channel.Download(UserID, PId, PCN, out Data); }
		public int DownloadComplete(string UserID, string PId, string PCN, string ImageGuid) { return Channel.DownloadComplete(UserID, PId, PCN, ImageGuid); }
	}
}
