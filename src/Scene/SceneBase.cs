/*
 * Holds shared scene constants: a static table mapping four named scene groups to false, and the
 * string names of five scenes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Scene
{
	public class SceneStructureData
	{
		public static Dictionary<string, bool> s_BaseSceneStructure = new Dictionary<string, bool> {
			{"Cameras", false},
			{"Lights", false},
			{"World", false},
			{"DynamicObjects", false}
		};
			
	}



	public class SceneName
	{
		public const string s_StartupScene = "startUpScene";
		public const string s_LoadingScene = "loadingScene";
		public const string s_MainScene = "mainScene";
		public const string s_TongQueLou = "TongQueLou";
		public const string s_JiuGuang = "JiuGuang";
	}
}
