// Stands in for the Microsoft.Shell single-instance helper: one instance per user, held by a named
// mutex; a later instance hands its command line to the first over a named pipe and quits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
	/// <summary>
	/// An application that takes the command lines of later instances.
	/// </summary>
	public interface ISingleInstanceApp
	{
		bool SignalExternalCommandLineArgs(IList<string> args);
	}

	/// <summary>
	/// Keeps <typeparamref name="TApplication"/> to one running instance per user.
	/// </summary>
	public class SingleInstance<TApplication>
		where TApplication : Application, ISingleInstanceApp
	{
		private readonly string _name = typeof(TApplication).FullName + "_" + Environment.UserName + "_" + Process.GetCurrentProcess().SessionId;

		private Mutex _mutex;

		private bool _ownsMutex;

		private NamedPipeServerStream _server;

		/// <summary>
		/// Returns true for the first instance, which from then on listens for the command lines
		/// of later ones. A later instance sends its own command line (program path first) to the
		/// first and gets false.
		/// </summary>
		public bool InitializeAsFirstInstance()
		{
			_mutex = new Mutex(true, "Local\\" + _name, out _ownsMutex);
			if (_ownsMutex)
			{
				Listen();
			}
			else
			{
				SendCommandLine(Environment.GetCommandLineArgs());
			}
			return _ownsMutex;
		}

		/// <summary>
		/// Stops listening and lets a new first instance start.
		/// </summary>
		public void Cleanup()
		{
			NamedPipeServerStream server = _server;
			_server = null;
			if (server != null)
			{
				server.Dispose();
			}
			if (_mutex != null)
			{
				if (_ownsMutex)
				{
					_mutex.ReleaseMutex();
				}
				_mutex.Dispose();
				_mutex = null;
			}
		}

		private void Listen()
		{
			var server = new NamedPipeServerStream(_name, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
			_server = server;
			server.BeginWaitForConnection(OnConnected, server);
		}

		private void OnConnected(IAsyncResult result)
		{
			var server = (NamedPipeServerStream)result.AsyncState;
			var args = new List<string>();
			try
			{
				server.EndWaitForConnection(result);
				var reader = new BinaryReader(server);
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					args.Add(reader.ReadString());
				}
			}
			catch (ObjectDisposedException)
			{
				// Cleanup closed the pipe.
				return;
			}
			catch (IOException)
			{
				// The other instance went away before it had sent everything.
				args = null;
			}
			finally
			{
				server.Dispose();
			}

			if (_server != server)
			{
				return;
			}
			Listen();

			var app = Application.Current as TApplication;
			if (args != null && app != null)
			{
				app.Dispatcher.BeginInvoke(new Action(() => app.SignalExternalCommandLineArgs(args)));
			}
		}

		private void SendCommandLine(string[] args)
		{
			try
			{
				using (var client = new NamedPipeClientStream(".", _name, PipeDirection.Out))
				{
					client.Connect(5000);
					var writer = new BinaryWriter(client);
					writer.Write(args.Length);
					foreach (string arg in args)
					{
						writer.Write(arg);
					}
					writer.Flush();
				}
			}
			catch (Exception e) when (e is TimeoutException || e is IOException)
			{
				// The first instance does not answer or is closing; this one quits all the same.
			}
		}
	}
}
