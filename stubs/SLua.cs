// Replacement for SLua and LuaInterface over KeraLua (Lua 5.4): a Lua state, C# objects as userdata, binding metatables, Lua functions as delegates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;
using LuaInterface;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr luaState);
}

namespace SLua
{
    /// <summary>
    /// Nothing in this stub reads the attribute; in SLua it marks a type for which binding code is
    /// generated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class CustomLuaClassAttribute : Attribute { }

    /// <summary>
    /// The attribute is an empty marker here; Unity's IL2CPP and Mono AOT builds use it to let
    /// native code call the marked static method back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    /// <summary>Static helpers that the generated Lua_* binding classes call.</summary>
    public class LuaObject
    {
        const string CacheKey = "slua.objects";
        static readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        static readonly Dictionary<object, int> handles = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<Type, int> metatables = new Dictionary<Type, int>();
        static readonly List<KeraLua.LuaFunction> keepAlive = new List<KeraLua.LuaFunction>();
        static int defaultMetatable = -1, metaBuilder = -1;

        // Builds a type's metatable from its raw binding functions. Each binding returns true and its results, or
        // false and a message; the message is raised here, in Lua, so no error unwinds through C# frames.
        const string MetaBuilderCode = @"
local function check(ok, ...)
  if not ok then error((...), 3) end
  return ...
end
return function(T)
  local methods = {}
  for k, f in pairs(T.methods) do methods[k] = function(...) return check(f(...)) end end
  return {
    __slua = true, __name = T.name,
    __index = function(o, k)
      local g = T.getters[k]
      if g then return check(g(o)) end
      return methods[k]
    end,
    __newindex = function(o, k, v)
      local s = T.setters[k]
      if not s then error(T.name .. ' has no writable member ' .. tostring(k), 2) end
      check(s(o, v))
    end,
  }
end";

        internal static void Init(Lua lua)
        {
            lua.NewTable();
            lua.NewTable();
            lua.PushString("v");
            lua.SetField(-2, "__mode");
            lua.SetMetaTable(-2);
            lua.SetField((int)LuaRegistry.Index, CacheKey);
            lua.NewTable();
            lua.PushBoolean(true);
            lua.SetField(-2, "__slua");
            defaultMetatable = lua.Ref(LuaRegistry.Index);
            if (lua.LoadString(MetaBuilderCode) != LuaStatus.OK || lua.PCall(0, 1, 0) != LuaStatus.OK)
                throw new Exception(lua.ToString(-1));
            metaBuilder = lua.Ref(LuaRegistry.Index);
        }

        internal static void PushCFunction(Lua lua, LuaCSFunction f)
        {
            var native = new KeraLua.LuaFunction(f);
            keepAlive.Add(native);
            lua.PushCFunction(native);
        }

        public static object checkSelf(IntPtr l)
        {
            var self = LuaState.ToObject(Lua.FromIntPtr(l), 1);
            if (self == null) throw new Exception("expected an object as self (call with ':')");
            return self;
        }

        public static bool checkType(IntPtr l, int p, out int v)
        {
            var lua = Lua.FromIntPtr(l);
            if (!lua.IsNumber(p)) throw new Exception($"argument {p}: number expected, got {lua.TypeName(lua.Type(p))}");
            v = (int)lua.ToNumber(p);
            return true;
        }

        public static bool checkType(IntPtr l, int p, out float v)
        {
            var lua = Lua.FromIntPtr(l);
            if (!lua.IsNumber(p)) throw new Exception($"argument {p}: number expected, got {lua.TypeName(lua.Type(p))}");
            v = (float)lua.ToNumber(p);
            return true;
        }

        public static bool checkType(IntPtr l, int p, out bool v)
        {
            var lua = Lua.FromIntPtr(l);
            if (!lua.IsBoolean(p)) throw new Exception($"argument {p}: boolean expected, got {lua.TypeName(lua.Type(p))}");
            v = lua.ToBoolean(p);
            return true;
        }

        public static bool checkType<T>(IntPtr l, int p, out T v)
        {
            var o = LuaState.ToObject(Lua.FromIntPtr(l), p);
            if (o != null && !(o is T)) throw new Exception($"argument {p}: {typeof(T).Name} expected, got {o.GetType().Name}");
            v = (T)o;
            return true;
        }

        public static void pushValue(IntPtr l, bool v) => Lua.FromIntPtr(l).PushBoolean(v);
        public static void pushValue(IntPtr l, int v) => Lua.FromIntPtr(l).PushInteger(v);
        public static void pushValue(IntPtr l, float v) => Lua.FromIntPtr(l).PushNumber(v);
        public static void pushValue(IntPtr l, object v) => LuaState.PushObject(Lua.FromIntPtr(l), v);
        public static void pushValue(IntPtr l, UnityEngine.Object v) => LuaState.PushObject(Lua.FromIntPtr(l), v);

        public static int error(IntPtr l, Exception e)
        {
            var lua = Lua.FromIntPtr(l);
            lua.PushBoolean(false);
            lua.PushString(e.Message);
            return 2;
        }

        public static void getTypeTable(IntPtr l, string name)
        {
            var lua = Lua.FromIntPtr(l);
            lua.NewTable();
            lua.PushString(name);
            lua.SetField(-2, "name");
            foreach (var part in new[] { "methods", "getters", "setters" })
            {
                lua.NewTable();
                lua.SetField(-2, part);
            }
        }

        public static void addMember(IntPtr l, LuaCSFunction func)
        {
            var lua = Lua.FromIntPtr(l);
            lua.GetField(-1, "methods");
            PushCFunction(lua, func);
            lua.SetField(-2, func.Method.Name);
            lua.Pop(1);
        }

        /// <summary>
        /// isInstance is ignored: static and instance properties both go into the getters and
        /// setters that the object metatable's __index and __newindex read, whereas SLua keeps
        /// static members on the class table.
        /// </summary>
        public static void addMember(IntPtr l, string name, LuaCSFunction get, LuaCSFunction set, bool isInstance)
        {
            var lua = Lua.FromIntPtr(l);
            foreach (var (part, f) in new[] { ("getters", get), ("setters", set) })
            {
                if (f == null) continue;
                lua.GetField(-1, part);
                PushCFunction(lua, f);
                lua.SetField(-2, name);
                lua.Pop(1);
            }
        }

        /// <summary>Turns the type table on the stack into the metatable of the type's objects (pops the table).</summary>
        public static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type self, Type parent)
        {
            // con and parent are ignored, so Lua gets no constructor for the type and the
            // metatable holds only this type's own members; SLua uses them to construct objects
            // and to look members up in the parent type.
            var lua = Lua.FromIntPtr(l);
            lua.RawGetInteger(LuaRegistry.Index, metaBuilder);
            lua.Rotate(-2, 1);
            if (lua.PCall(1, 1, 0) != LuaStatus.OK) throw new Exception(lua.ToString(-1));
            metatables[self] = lua.Ref(LuaRegistry.Index);
        }

        internal static void PushUserData(Lua lua, object o)
        {
            if (!handles.TryGetValue(o, out var handle))
            {
                handle = handles.Count + 1;
                handles[o] = handle;
                objects[handle] = o;
            }
            lua.GetField(LuaRegistry.Index, CacheKey);
            if (lua.RawGetInteger(-1, handle) == LuaType.UserData)
            {
                lua.Remove(-2);
                return;
            }
            lua.Pop(1);
            Marshal.WriteInt32(lua.NewUserData(sizeof(int)), handle);
            var type = o.GetType();
            while (type != null && !metatables.ContainsKey(type)) type = type.BaseType;
            lua.RawGetInteger(LuaRegistry.Index, type == null ? defaultMetatable : metatables[type]);
            lua.SetMetaTable(-2);
            lua.PushCopy(-1);
            lua.RawSetInteger(-3, handle);
            lua.Remove(-2);
        }

        internal static object ToUserObject(Lua lua, int index)
        {
            if (!lua.GetMetaTable(index)) return null;
            bool ours = lua.GetField(-1, "__slua") == LuaType.Boolean;
            lua.Pop(2);
            return ours && objects.TryGetValue(Marshal.ReadInt32(lua.ToUserData(index)), out var o) ? o : null;
        }
    }

    public class LuaDelegation : LuaObject
    {
        static readonly Dictionary<(IntPtr, Type), Delegate> made = new Dictionary<(IntPtr, Type), Delegate>();

        /// <summary>A function assigns (op 0); a table {"+=", f} adds (op 1) and {"-=", f} removes (op 2).</summary>
        public static int checkDelegate<T>(IntPtr l, int p, out T ua) where T : Delegate
        {
            var lua = Lua.FromIntPtr(l);
            p = lua.AbsIndex(p);
            int op = 0;
            ua = null;
            if (lua.IsNil(p)) return op;
            if (lua.IsTable(p))
            {
                lua.RawGetInteger(p, 1);
                var sign = lua.ToString(-1);
                lua.Pop(1);
                op = sign == "+=" ? 1 : sign == "-=" ? 2 : throw new Exception("delegate table must start with '+=' or '-='");
                lua.RawGetInteger(p, 2);
            }
            else lua.PushCopy(p);
            if (!lua.IsFunction(-1)) { lua.Pop(1); throw new Exception($"argument {p}: function expected"); }
            var key = (lua.ToPointer(-1), typeof(T));
            var function = (LuaFunction)LuaState.ToObject(lua, -1);
            lua.Pop(1);
            if (!made.TryGetValue(key, out var d)) made[key] = d = MakeDelegate(typeof(T), function);
            ua = (T)d;
            return op;
        }

        static Delegate MakeDelegate(Type type, LuaFunction function)
        {
            var invoke = type.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression body = Expression.Call(Expression.Constant(function), typeof(LuaFunction).GetMethod(nameof(LuaFunction.call)),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            if (invoke.ReturnType == typeof(void)) body = Expression.Block(typeof(void), body);
            else body = Expression.Convert(Expression.Call(typeof(Convert), nameof(Convert.ChangeType), null, body,
                Expression.Constant(invoke.ReturnType)), invoke.ReturnType);
            return Expression.Lambda(type, body, parameters).Compile();
        }
    }

    /// <summary>Opens a Lua state with the standard libraries and registers every binding class that has a reg method.</summary>
    public class LuaSvr
    {
        public LuaState luaState;

        public LuaSvr()
        {
            luaState = new LuaState();
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()))
            {
                if (!type.IsSubclassOf(typeof(LuaObject))) continue;
                type.GetMethod("reg", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(IntPtr) }, null)
                    ?.Invoke(null, new object[] { luaState.L });
            }
        }
    }

    public class LuaState
    {
        internal readonly Lua lua;
        public IntPtr L => lua.Handle;

        public LuaState()
        {
            lua = new Lua();
            LuaObject.Init(lua);
        }

        public object this[string name]
        {
            get { lua.GetGlobal(name); return Pop(lua); }
            set { PushObject(lua, value); lua.SetGlobal(name); }
        }

        /// <summary>Runs a chunk and gives its first result; a Lua error is thrown as an exception with Lua's message.</summary>
        public object doString(string chunk)
        {
            int top = lua.GetTop();
            if (lua.LoadString(chunk) != LuaStatus.OK) throw PopError(lua, top);
            return Call(lua, top, 0);
        }

        public LuaFunction getFunction(string name) => this[name] as LuaFunction;

        internal static object Call(Lua lua, int top, int nargs)
        {
            if (lua.PCall(nargs, 1, 0) != LuaStatus.OK) throw PopError(lua, top);
            var result = ToObject(lua, -1);
            lua.SetTop(top);
            return result;
        }

        static Exception PopError(Lua lua, int top)
        {
            var message = lua.ToString(-1);
            lua.SetTop(top);
            return new Exception(message);
        }

        static object Pop(Lua lua)
        {
            var o = ToObject(lua, -1);
            lua.Pop(1);
            return o;
        }

        internal static object ToObject(Lua lua, int index)
        {
            switch (lua.Type(index))
            {
                case LuaType.Boolean: return lua.ToBoolean(index);
                case LuaType.Number: return lua.ToNumber(index);
                case LuaType.String: return lua.ToString(index, false);
                case LuaType.UserData: return LuaObject.ToUserObject(lua, index);
                case LuaType.Function:
                    lua.PushCopy(index);
                    return new LuaFunction(lua, lua.Ref(LuaRegistry.Index));
                case LuaType.Table:
                    lua.PushCopy(index);
                    return new LuaTable(lua, lua.Ref(LuaRegistry.Index));
                default: return null;
            }
        }

        internal static void PushObject(Lua lua, object o)
        {
            switch (o)
            {
                case null: lua.PushNil(); break;
                case bool b: lua.PushBoolean(b); break;
                case string s: lua.PushString(s); break;
                case int or long or short or byte: lua.PushInteger(Convert.ToInt64(o)); break;
                case float or double: lua.PushNumber(Convert.ToDouble(o)); break;
                case LuaRef r: lua.RawGetInteger(LuaRegistry.Index, r.reference); break;
                default: LuaObject.PushUserData(lua, o); break;
            }
        }
    }

    public abstract class LuaRef
    {
        internal readonly Lua lua;
        internal readonly int reference;
        internal LuaRef(Lua lua, int reference) { this.lua = lua; this.reference = reference; }
    }

    public class LuaFunction : LuaRef
    {
        internal LuaFunction(Lua lua, int reference) : base(lua, reference) { }

        /// <summary>Calls the function and gives its first result; a Lua error is thrown as an exception.</summary>
        public object call(params object[] args)
        {
            int top = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, reference);
            foreach (var a in args) LuaState.PushObject(lua, a);
            return LuaState.Call(lua, top, args.Length);
        }
    }

    public class LuaTable : LuaRef
    {
        internal LuaTable(Lua lua, int reference) : base(lua, reference) { }

        public object this[string key]
        {
            get
            {
                lua.RawGetInteger(LuaRegistry.Index, reference);
                lua.GetField(-1, key);
                var o = LuaState.ToObject(lua, -1);
                lua.Pop(2);
                return o;
            }
            set
            {
                lua.RawGetInteger(LuaRegistry.Index, reference);
                LuaState.PushObject(lua, value);
                lua.SetField(-2, key);
                lua.Pop(1);
            }
        }
    }
}
