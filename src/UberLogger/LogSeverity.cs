/*
 * Severity levels for a log entry, numbered zero to three in declared order.
 */
using UnityEngine;

namespace UberLogger
{
	public enum LogSeverity
	{
		Message , Warning , Error , ForceMessage
	}

}
