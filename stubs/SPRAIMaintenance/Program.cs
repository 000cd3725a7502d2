/*
 * Stand-in for the product's maintenance module, which is another program and not part of this
 * project. UpdateController copies it beside the downloaded setup.exe and starts it with the hash
 * from update.xml. It checks the MD5 of that setup.exe against the argument and says which it
 * found; it installs nothing.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SPRAIMaintenance
{
    class Program
    {
        static int Main(string[] args)
        {
            string setup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setup.exe");
            string hash;
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(setup))
            {
                hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
            bool match = args.Length == 1 && string.Equals(hash, args[0], StringComparison.OrdinalIgnoreCase);
            Console.WriteLine(match ? "setup.exe: hash matches ({0})" : "setup.exe: hash does not match ({0})", hash);
            return match ? 0 : 1;
        }
    }
}
