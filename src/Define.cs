/*
 * Shared static values: a frame rate of 60 and the scene names, used to load each scene by its
 * string name.
 */
using UnityEngine;

public class GeneralDefine
{
    public static int FrameRate = 60; 
}

public class SceneName
{
	public static string Init = "InitScene";
	public static string Loading = "LoadingScene";
	public static string Logo = "LogoScene";
	public static string Patch = "PatchScene";
	public static string Reset = "ResetScene";
	public static string AR = "ARScene";
}
