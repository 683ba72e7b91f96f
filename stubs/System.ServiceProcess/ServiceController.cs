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
		StartPending = 2,
		StopPending = 3,
		Running = 4
	}

	public class ServiceController
	{
		string serviceName;
		ServiceControllerStatus status;

		ServiceController(string serviceName, ServiceControllerStatus status)
		{
			this.serviceName = serviceName;
			this.status = status;
		}

		public string ServiceName
		{
			get { return serviceName; }
		}

		/// <summary>
		/// The state as last read from the file: when the service was listed, at Refresh and while
		/// WaitForStatus waits. A change made by another program shows only after one of those.
		/// </summary>
		public ServiceControllerStatus Status
		{
			get { return status; }
		}

		public void Refresh()
		{
			status = CurrentStatus();
		}

		ServiceControllerStatus CurrentStatus()
		{
			foreach (string line in ReadLines())
			{
				if (NameOf(line) == serviceName) return StatusOf(line);
			}
			throw new InvalidOperationException("Служба " + serviceName + " не найдена.");
		}

		public static ServiceController[] GetServices()
		{
			List<ServiceController> services = new List<ServiceController>();
			foreach (string line in ReadLines())
			{
				string name = NameOf(line);
				if (name != null) services.Add(new ServiceController(name, StatusOf(line)));
			}
			return services.ToArray();
		}

		public void Start()
		{
			if (CurrentStatus() != ServiceControllerStatus.Stopped)
				throw new InvalidOperationException("Служба " + serviceName + " не остановлена.");
			SetStatus(ServiceControllerStatus.Running);
		}

		public void Stop()
		{
			if (CurrentStatus() != ServiceControllerStatus.Running)
				throw new InvalidOperationException("Служба " + serviceName + " не запущена.");
			SetStatus(ServiceControllerStatus.Stopped);
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			DateTime deadline = DateTime.UtcNow + timeout;
			for (Refresh(); status != desiredStatus; Refresh())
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

		/// <summary>
		/// The part of a line after its last '='.
		/// </summary>
		static ServiceControllerStatus StatusOf(string line)
		{
			return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), line.Substring(line.LastIndexOf('=') + 1).Trim());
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
