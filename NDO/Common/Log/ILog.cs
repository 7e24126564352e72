/*
 * Logging contract with debug, info and error writes of any object, plus a check for whether debug
 * output is on.
 */
using System;

namespace NDO.Common.Log
{
	/// <summary>
	/// ILog 日志接口.
	/// </summary>
	public interface ILog
	{
		bool IsDebugEnabled{get;}
		void Debug(object message);
		void Info(object message);
		void Error(object message);
		void Error(object message, Exception exception);
	}
}
