using SLua;

namespace sluaAux
{
    /// <summary>
    /// Holds the game's one Lua server, made with the bindings registered.
    /// </summary>
    public class luaSvrManager
    {
        public LuaSvr luaSvr = new LuaSvr();
    }
}
