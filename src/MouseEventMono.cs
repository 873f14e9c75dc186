/*
 * Forwards pointer messages, which arrive by method name, to C# delegates and to Lua functions
 * registered by name. Hover, press-down and click also run Lua callbacks selected by type codes 1,
 * 2 and 3. Drag-over, drag-end and release only go to the delegates.
 */
using UnityEngine;
using SLua;

[CustomLuaClass]
public class MouseEventMono : MonoBehaviour
{

	public delegate void VoidDelegate(GameObject go);
	public delegate void DragDelegate(GameObject draged,GameObject to);

	public VoidDelegate onMouseDown=null;
	public VoidDelegate onMouseUp=null;
	public VoidDelegate onHover=null;
	public VoidDelegate onClick=null;
	public DragDelegate onDragOver=null;
	public VoidDelegate onDragEnd=null;

	
	private void OnHover (bool isOver)
	{
		if (isOver && onHover!=null) {
			onHover(gameObject);		
		} 
		// Lua is only told when the pointer enters, never when it leaves.
		if (isOver) RunLuaCallback(1);
	}

	private void OnDragOver(object draggedObject)
	{
		if(onDragOver!=null){
			// The argument is cast directly, so anything other than a GameObject or null throws.
			onDragOver((GameObject)draggedObject,gameObject);		
		}
	}

    private void OnDragEnd()
    {
        if (onDragEnd != null)
        {
            onDragEnd(gameObject);
        }
    }
	
	private void OnPress (bool isPressed)
	{
		if (isPressed) {
			if(onMouseDown!=null) onMouseDown(gameObject);
			RunLuaCallback(2);
		} else {
			if(onMouseUp!=null) onMouseUp(gameObject);
		}
	}
	
	private void OnClick ()
	{
		if (onClick!=null)
						onClick (gameObject);
		RunLuaCallback(3);
	}
	
	private string _luaCallbackOnHover;
	private string _luaCallbackOnPress;
	private string _luaCallbackOnClick;
	/// <summary>
	/// Codes: 1 is hover, 2 is press and 3 is click; any other code is ignored, and a null or empty
	/// name disables that callback.
	/// </summary>
	public void RegisterLuaHandler (int nType, string luaCallback)
	{
		if (nType == 1) {
			_luaCallbackOnHover = luaCallback;
		} else if (nType == 2) {
			_luaCallbackOnPress = luaCallback;
		} else if (nType == 3) {
			_luaCallbackOnClick = luaCallback;
		}
	}
	
	private void RunLuaCallback (int nType)
	{
		if (nType == 1) {
			if (!string.IsNullOrEmpty (_luaCallbackOnHover)) {
				// The function is looked up by name on every event and is called with this
				// gameObject.
				Utils.Singleton<sluaAux.luaSvrManager>.getInstance ().luaSvr.luaState.getFunction(_luaCallbackOnHover).call(gameObject);
			}
		}
		if (nType == 2) {
			if (!string.IsNullOrEmpty (_luaCallbackOnPress)) {
				Utils.Singleton<sluaAux.luaSvrManager>.getInstance ().luaSvr.luaState.getFunction (_luaCallbackOnPress).call(gameObject);
			}
		}
		if (nType == 3) {
			if (!string.IsNullOrEmpty (_luaCallbackOnClick)) {
				Utils.Singleton<sluaAux.luaSvrManager>.getInstance ().luaSvr.luaState.getFunction (_luaCallbackOnClick).call(gameObject);
			}
		}
	}
}
