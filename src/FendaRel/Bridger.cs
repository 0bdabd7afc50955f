/*
 * Keeps a static table from function names to one-argument callbacks. RegisterCall adds a handler
 * once per name, logging an error on a repeat and keeping the first handler. Call invokes a
 * handler by that name.
 */
using System;
using System.Collections.Generic;

namespace FendaRel
{
    public class Bridger
    {
        private static Dictionary<string,Action<object>> m_dictCall = new Dictionary<string, Action<object>>();
        public static void RegisterCall(string functionName, Action<object> func)
        {
            if(!m_dictCall.ContainsKey(functionName))
            {
                m_dictCall.Add(functionName, func);
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("RegisterCall:{0} error function has exist",functionName);
            }
        }

        /// <summary>
        /// An unregistered name or a null handler does nothing, and exceptions from the handler are
        /// logged, not rethrown.
        /// </summary>
        public static void Call(string functionName, object arg = null)
        {
            if(m_dictCall.ContainsKey(functionName))
            {
                Action<object> func = m_dictCall[functionName];
                try{
                    if(func != null)
                        func(arg);
                }catch(Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
}
