#if true
using System;
using SLua;
using LuaInterface;
using Object = UnityEngine.Object;

public class Lua_FollowMono : LuaObject
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_tfTarget(IntPtr l)
    {
        try
        {
            FollowMono self = (FollowMono)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.tfTarget);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_tfTarget(IntPtr l)
    {
        try
        {
            FollowMono self = (FollowMono)checkSelf(l);

            UnityEngine.Transform v;
            checkType(l, 2, out v);
            self.tfTarget = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_bLocal(IntPtr l)
    {
        try
        {
            FollowMono self = (FollowMono)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.bLocal);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_bLocal(IntPtr l)
    {
        try
        {
            FollowMono self = (FollowMono)checkSelf(l);

            bool v;
            checkType(l, 2, out v);
            self.bLocal = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    public static void reg(IntPtr l)
    {
        getTypeTable(l, "FollowMono");
        addMember(l, "tfTarget", get_tfTarget, set_tfTarget, true);
        addMember(l, "bLocal", get_bLocal, set_bLocal, true);
        createTypeMetatable(l, null, typeof(FollowMono), typeof(UnityEngine.MonoBehaviour));
    }
}
#endif
