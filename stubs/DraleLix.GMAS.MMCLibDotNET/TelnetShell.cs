// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): the controller's telnet
// session on port 23 of its address, served while a connection to it is open. It asks for a login
// (user "user"; the password is not checked), then runs the shell's commands that the program
// sends in its user files' folder (/mnt/jffs/usr, where the session starts): cd to that folder,
// the long listing of the user files that the controller holds (ls -ll -e -h --color=never), and
// cat of one of them piped to grep. Each command line is echoed as the terminal echoes it and
// ended by the "$ " prompt; anything else answers as a shell answers an unknown command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace DraleLix.GMAS.MMCLibDotNET
{
    internal sealed class TelnetShell
    {
        private const string Folder = "/mnt/jffs/usr";
        private const string Listing = "ls -ll -e -h --color=never";
        private static readonly Dictionary<ControllerMemory, TcpListener> Listeners = new Dictionary<ControllerMemory, TcpListener>();
        private readonly ControllerMemory _memory;
        private readonly NetworkStream _stream;

        private TelnetShell(ControllerMemory memory, NetworkStream stream)
        {
            _memory = memory;
            _stream = stream;
        }

        /// <summary>Listens on port 23 of the controller's address, unless it does already or the port is taken.</summary>
        public static void Serve(ControllerMemory memory)
        {
            lock (Listeners)
            {
                if (Listeners.ContainsKey(memory))
                {
                    return;
                }
                var listener = new TcpListener(memory.Address, 23);
                try
                {
                    listener.Start();
                }
                catch (SocketException)
                {
                    return;
                }
                Listeners.Add(memory, listener);
                new Thread(() => Accept(memory, listener)) { IsBackground = true }.Start();
            }
        }

        /// <summary>Stops listening; sessions already open run on until their client closes them.</summary>
        public static void Stop(ControllerMemory memory)
        {
            lock (Listeners)
            {
                TcpListener listener;
                if (Listeners.TryGetValue(memory, out listener))
                {
                    Listeners.Remove(memory);
                    listener.Stop();
                }
            }
        }

        private static void Accept(ControllerMemory memory, TcpListener listener)
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        using (client)
                        {
                            try
                            {
                                new TelnetShell(memory, client.GetStream()).Run();
                            }
                            catch (Exception)
                            {
                                // The session ends with its connection.
                            }
                        }
                    }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop ended the listening.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Run()
        {
            while (true)
            {
                Write("login: ");
                string user = ReadLine();
                if (user == null) return;
                Write(user + "\r\nPassword: ");
                if (ReadLine() == null) return;
                // The password is not echoed.
                if (user == "user") break;
                Write("\r\nLogin incorrect\r\n");
            }
            Write("\r\n$ ");
            string line;
            while ((line = ReadLine()) != null)
            {
                Write(line + "\r\n" + Answer(line.Trim()) + "$ ");
            }
        }

        private string Answer(string command)
        {
            if (command.Length == 0)
            {
                return string.Empty;
            }
            if (command == Listing)
            {
                return List();
            }
            var words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "cd" && words.Length <= 2)
            {
                return words.Length == 1 || words[1] == Folder ? string.Empty : "-sh: cd: can't cd to " + words[1] + "\r\n";
            }
            var cat = Regex.Match(command, @"^cat\s+(\S+)\s*\|\s*grep\s+(\S+)$");
            if (cat.Success)
            {
                return Grep(cat.Groups[1].Value, cat.Groups[2].Value);
            }
            return "-sh: " + words[0] + ": not found\r\n";
        }

        /// <summary>A line for each user file: mode, links, owner, group, size, date and time, name.</summary>
        private string List()
        {
            var text = new StringBuilder();
            lock (_memory.Sync)
            {
                foreach (var file in _memory.Files.Where(f => f.Key.StartsWith("user/", StringComparison.Ordinal)).OrderBy(f => f.Key, StringComparer.Ordinal))
                {
                    string name = file.Key.Substring("user/".Length);
                    string mode = _memory.ExecutableFiles.Contains(name) ? "-rwxr-xr-x" : "-rw-r--r--";
                    string date = _memory.FileTimes[file.Key].ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
                    text.AppendFormat("{0}    1 user     user     {1,9} {2} {3}\r\n", mode, Size(file.Value.Length), date, name);
                }
            }
            return text.ToString();
        }

        /// <summary>Sizes as -h gives them: bytes below 1K, then K, M or G, with a decimal below 10.</summary>
        private static string Size(long bytes)
        {
            if (bytes < 1024)
            {
                return bytes.ToString(CultureInfo.InvariantCulture);
            }
            double value = bytes;
            int unit = -1;
            while (value >= 1024 && unit < 2)
            {
                value /= 1024;
                unit++;
            }
            string number = value < 10 ? (Math.Ceiling(value * 10) / 10).ToString("0.0", CultureInfo.InvariantCulture) : Math.Ceiling(value).ToString(CultureInfo.InvariantCulture);
            return number + "KMG"[unit];
        }

        /// <summary>The lines of the user file that match the pattern.</summary>
        private string Grep(string name, string pattern)
        {
            byte[] content;
            lock (_memory.Sync)
            {
                if (!_memory.Files.TryGetValue("user/" + name, out content))
                {
                    return "cat: can't open '" + name + "': No such file or directory\r\n";
                }
            }
            var text = new StringBuilder();
            foreach (var line in Encoding.ASCII.GetString(content).Split('\n'))
            {
                if (Regex.IsMatch(line.TrimEnd('\r'), pattern))
                {
                    text.Append(line.TrimEnd('\r')).Append("\r\n");
                }
            }
            return text.ToString();
        }

        private void Write(string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            _stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>One line the client typed, without its end; null once the client has closed.</summary>
        private string ReadLine()
        {
            var line = new StringBuilder();
            int b;
            while ((b = _stream.ReadByte()) != -1)
            {
                if (b == '\n') return line.ToString();
                if (b != '\r' && b != 0) line.Append((char)b);
            }
            return null;
        }
    }
}
