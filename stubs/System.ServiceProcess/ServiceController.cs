// Stand-in for the Windows service manager, which Mono lacks. The installed services live in
// services.txt beside this assembly, one service a line as "name=Status"; no file or no line
// means no such service. Only the members that ConfigForm calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		Running = 4
	}

	public class ServiceController
	{
		string serviceName;

		ServiceController(string serviceName)
		{
			this.serviceName = serviceName;
		}

		public string ServiceName
		{
			get { return serviceName; }
		}

		/// <summary>
		/// Read from the file at each call, so that a change made by another program shows.
		/// </summary>
		public ServiceControllerStatus Status
		{
			get
			{
				foreach (string line in ReadLines())
				{
					if (NameOf(line) == serviceName)
						return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), line.Substring(serviceName.Length + 1).Trim());
				}
				throw new InvalidOperationException("Служба " + serviceName + " не найдена.");
			}
		}

		public static ServiceController[] GetServices()
		{
			List<ServiceController> services = new List<ServiceController>();
			foreach (string line in ReadLines())
			{
				string name = NameOf(line);
				if (name != null) services.Add(new ServiceController(name));
			}
			return services.ToArray();
		}

		public void Start()
		{
			if (Status != ServiceControllerStatus.Stopped)
				throw new InvalidOperationException("Служба " + serviceName + " не остановлена.");
			SetStatus(ServiceControllerStatus.Running);
		}

		public void Stop()
		{
			if (Status != ServiceControllerStatus.Running)
				throw new InvalidOperationException("Служба " + serviceName + " не запущена.");
			SetStatus(ServiceControllerStatus.Stopped);
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			DateTime deadline = DateTime.UtcNow + timeout;
			while (Status != desiredStatus)
			{
				if (DateTime.UtcNow >= deadline) throw new TimeoutException("Время ожидания службы " + serviceName + " истекло.");
				Thread.Sleep(100);
			}
		}

		static string FilePath
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(ServiceController).Assembly.Location), "services.txt"); }
		}

		static string[] ReadLines()
		{
			return File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
		}

		/// <summary>
		/// The part of a line before its last '=', or null for a line without one.
		/// </summary>
		static string NameOf(string line)
		{
			int separator = line.LastIndexOf('=');
			return separator > 0 ? line.Substring(0, separator) : null;
		}

		void SetStatus(ServiceControllerStatus status)
		{
			string[] lines = ReadLines();
			for (int i = 0; i < lines.Length; i++)
			{
				if (NameOf(lines[i]) == serviceName) lines[i] = serviceName + "=" + status;
			}
			File.WriteAllLines(FilePath, lines);
		}
	}
}
