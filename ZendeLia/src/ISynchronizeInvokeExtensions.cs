/*
 * Runs an action on the target's own thread, through Invoke when required and directly otherwise.
 */
using System;
using System.ComponentModel;

namespace ZendeLia
{
	public static class ISynchronizeInvokeExtensions
	{
		public static void InvokeEx<T>(this T @this, Action<T> action) where T : ISynchronizeInvoke
		{
			if (@this.InvokeRequired)
			{
				@this.Invoke(action, new object[] { @this });
			}
			else
			{
				action(@this);
			}
		}
	}
}
