using System;
using System.Diagnostics;

namespace NDO.Common.Log
{
	/// <summary>
	/// LogManager 给出写到 System.Diagnostics.Trace 的日志.
	/// </summary>
	public sealed class LogManager
	{
		private LogManager(){}

		public static ILog GetLogger(Type type)
		{
			return new TraceLog(type.FullName);
		}

		/// <summary>
		/// Writes each line with its level and the logger's name; debug lines only while a trace
		/// listener is attached.
		/// </summary>
		private class TraceLog : ILog
		{
			private string name;

			public TraceLog(string name)
			{
				this.name = name;
			}

			public bool IsDebugEnabled
			{
				get{return Trace.Listeners.Count > 0;}
			}

			public void Debug(object message)
			{
				Trace.WriteLine(message, "DEBUG " + name);
			}

			public void Info(object message)
			{
				Trace.WriteLine(message, "INFO " + name);
			}

			public void Error(object message)
			{
				Trace.WriteLine(message, "ERROR " + name);
			}

			public void Error(object message, Exception exception)
			{
				Trace.WriteLine(message + Environment.NewLine + exception, "ERROR " + name);
			}
		}
	}
}
