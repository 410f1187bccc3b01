/*
 * Carries one bridge call to its handlers: the method name in the caller's casing and its string
 * arguments.
 */
using System;
namespace UWK
{
    public class BridgeEventArgs : EventArgs
    {
        public string MethodName;
        public string[] Args;

        public BridgeEventArgs(string methodName, string[] args)
        {
            MethodName = methodName;
            Args = args;
        }

    }
}
