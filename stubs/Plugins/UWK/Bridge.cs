/*
 * Stands in for uWebKit's Bridge: the objects a page sees, each a BridgeObject with its properties
 * and bound methods. Invoke makes the call a page in a view would make.
 */
using System.Collections.Generic;

namespace UWK
{
    public static class Bridge
    {
        private static Dictionary<string, BridgeObject> objects = new Dictionary<string, BridgeObject>();

        // The view whose page is calling, handed to handlers as their sender.
        private static UWKView caller;

        public static void Reset()
        {
            objects.Clear();
        }

        public static void SetProperty(string objectName, string propertyName, string value)
        {
            GetObject(objectName).Properties[propertyName] = value;
        }

        public static void BindCallback(string objectName, string methodName, BridgeEventHandler handler)
        {
            GetObject(objectName).Bind(methodName, (sender, args) => handler(caller != null ? caller : sender, args));
        }

        // Calls "Object.Method" (or "Method" on the "Unity" object) as a page in the named view
        // would; with no such view the sender is the bridge object. False when no object has that
        // name.
        public static bool Invoke(string viewName, string function, params string[] args)
        {
            int dot = function.LastIndexOf('.');
            BridgeObject target;
            if (!objects.TryGetValue(dot < 0 ? "Unity" : function.Substring(0, dot), out target))
                return false;

            caller = UWKCore.FindView(viewName);
            try
            {
                target.Invoke(function.Substring(dot + 1), args);
            }
            finally
            {
                caller = null;
            }
            return true;
        }

        private static BridgeObject GetObject(string objectName)
        {
            BridgeObject obj;
            if (!objects.TryGetValue(objectName, out obj))
            {
                obj = new BridgeObject();
                obj.Name = objectName;
                objects[objectName] = obj;
            }
            return obj;
        }
    }
}
