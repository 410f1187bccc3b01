/*
 * Keeps one multicast handler per lower-cased method name: Bind adds handlers under a name, and
 * Invoke runs all of them in the order they were bound.
 */
using System;
using System.Collections.Generic;

namespace UWK
{
    public class BridgeObject
    {
        public string Name;
        private Dictionary<string, BridgeEventHandler> callbacks = new Dictionary<string, BridgeEventHandler>();
        public Dictionary<string,string> Properties = new Dictionary<string,string>();

        public BridgeObject()
        {

        }

        public void Invoke(string methodName, string[] parms)
        {
            // Lower-casing the key makes "Foo" and "FOO" reach handlers bound as "foo"; a null
            // name throws here.
            string lMethodName = methodName.ToLower();
            if (!callbacks.ContainsKey(lMethodName))
                return;

            // The event args get the name as the caller wrote it, not the lower-cased key.
            callbacks[lMethodName].Invoke(this, new BridgeEventArgs(methodName, parms));
        }

        public void Bind(string methodName, BridgeEventHandler handler)
        {
            string lMethodName = methodName.ToLower();
            if (!callbacks.ContainsKey(lMethodName))
                callbacks[lMethodName] = handler;
            else
                callbacks[lMethodName] += handler;
        }
    }
}
