// Stands in for uWebKit's Command, CommandProcessEventArgs and their handler: the answer to a script run in a view.
using System;

namespace UWK
{
	public delegate void CommandProcessEventHandler(object sender, CommandProcessEventArgs args);

	public class Command
	{
		public int[] iParams;
	}

	public class CommandProcessEventArgs : EventArgs
	{
		public Command Cmd;
	}
}
