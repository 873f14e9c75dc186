#if true
using System;
using SLua;
using LuaInterface;
using Object = UnityEngine.Object;

public class Lua_FlashLight : LuaObject
{
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int AddTweenAlpha(IntPtr l)
    {
        try
        {
            FlashLight self = (FlashLight)checkSelf(l);
            UnityEngine.UI.Image arg0;
            checkType<UnityEngine.UI.Image>(l, 2, out arg0);
            UnityEngine.GameObject arg1;
            checkType<UnityEngine.GameObject>(l, 3, out arg1);
            self.AddTweenAlpha(arg0, arg1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int SetParam(IntPtr l)
    {
        try
        {
            FlashLight self = (FlashLight)checkSelf(l);
            float arg0;
            checkType(l, 2, out arg0);
            Int32 arg1;
            checkType(l, 3, out arg1);
            self.SetParam(arg0, arg1);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int StartCircle(IntPtr l)
    {
        try
        {
            FlashLight self = (FlashLight)checkSelf(l);
            Int32 arg0;
            checkType(l, 2, out arg0);
            Int32 arg1;
            checkType(l, 3, out arg1);
            Int32 arg2;
            checkType(l, 4, out arg2);
            self.StartCircle(arg0, arg1, arg2);
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_perCount(IntPtr l)
    {
        try
        {
            FlashLight self = (FlashLight)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.perCount);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_perCount(IntPtr l)
    {
        try
        {
            FlashLight self = (FlashLight)checkSelf(l);

            int v;
            checkType(l, 2, out v);
            self.perCount = v;
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_OnComplete(IntPtr l)
    {
        try
        {
            FlashLight self = (FlashLight)checkSelf(l);
            FlashLight.onCompleteEvent v;
            int op = LuaDelegation.checkDelegate(l, 2, out v);
            if (op == 0)
            {
                self.OnComplete = v;
            }
            else if (op == 1)
            {
                self.OnComplete += v;
            }
            else if (op == 2)
            {
                self.OnComplete -= v;
            }
            pushValue(l, true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int get_scaleValue(IntPtr l)
    {
        try
        {
            FlashLight self = (FlashLight)checkSelf(l);
            pushValue(l, true);
            pushValue(l, self.scaleValue);
            return 2;
        }
        catch (Exception e)
        {
            return error(l, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int set_scaleValue(IntPtr l)
    {
        try
        {
            FlashLight self = (FlashLight)checkSelf(l);

            float v;
            checkType(l, 2, out v);
            self.scaleValue = v;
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
        getTypeTable(l, "FlashLight");
        addMember(l, AddTweenAlpha);
        addMember(l, SetParam);
        addMember(l, StartCircle);
        addMember(l, "perCount", get_perCount, set_perCount, true);
        addMember(l, "OnComplete", null, set_OnComplete, true);
        addMember(l, "scaleValue", get_scaleValue, set_scaleValue, true);
        createTypeMetatable(l, null, typeof(FlashLight), typeof(UnityEngine.MonoBehaviour));
    }
}
#endif
