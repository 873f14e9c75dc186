/*
 * Calls a Lua function named as "Table:Method" in the shared Lua state, passing the table as self
 * plus one string or GameObject argument. A missing table or function is only logged.
 */
using SLua;
using UnityEngine;

namespace UI.Controller
{
    /// <summary>
    /// Calls the game's Lua methods by "Table:Method" name, with the table as self.
    /// </summary>
    public class UIManager
    {
        public static void CallLuaFuncParam(string funcName, string param)
        {
            CallLuaMethod(funcName, param);
        }

        public static void CallLuaFuncCall(string funcName, GameObject go)
        {
            CallLuaMethod(funcName, go);
        }

        private static void CallLuaMethod(string funcName, object arg)
        {
            string[] names = funcName.Split(':');
            LuaState luaState = Utils.Singleton<sluaAux.luaSvrManager>.getInstance().luaSvr.luaState;
            LuaTable table = luaState[names[0]] as LuaTable;
            LuaFunction func = table != null ? table[names[1]] as LuaFunction : null;
            if (func == null)
            {
                Debug.LogError("Lua function not found: " + funcName);
                return;
            }
            // Passing the table first matches Lua's colon call, so "AdManager:TopOnCallBack" runs
            // as AdManager:TopOnCallBack(arg).
            func.call(table, arg);
        }
    }
}
