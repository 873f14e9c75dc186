/*
 * Six entries named like Unity lifecycle messages, numbered 0 (Awake) through 5 (OnDestroy).
 */
using SLua;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace sluaAux
{
        public enum ELuaMonoFunc
        {
            Awake = 0,
            Start,
            Update,
            OnEnable,
            OnDisable,
            OnDestroy,
        }
}
