/*
 * Acts as a singleton bridge for browser-side calls. On Start it dismisses the loader and then
 * caches system data. CacheSystemData converts device facts from SystemInfo and the release
 * version into string key/value pairs and passes each one to CacheData. Awake and
 * OnApplicationQuit only forward to the Singleton base. The crash-report methods take step and
 * error strings from callers.
 */
using UnityEngine;
using System;

public class JavaScriptCommunicator : Singleton<JavaScriptCommunicator>
{	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
	}
	
	void Start()
	{
		DismissJSLoader();
		CacheSystemData();
	}
	
	
	// Loading Screen ---------------------------------------------------------------------
    void DismissJSLoader()
    {
        
    }

	
	// Local Storage ----------------------------------------------------------------------
	void CacheSystemData()
	{
		// Enum values such as device type and OS family are cast to int, so they are stored as
		// numeric codes rather than names.
		CacheData("device_type", ((int)SystemInfo.deviceType).ToString());
		CacheData("device_model", SystemInfo.deviceModel.ToString());
		CacheData("device_os", SystemInfo.operatingSystem.ToString());
		CacheData("device_os_family", ((int)SystemInfo.operatingSystemFamily).ToString());
		CacheData("device_system_memory", SystemInfo.systemMemorySize.ToString());
		CacheData("device_processor_type", SystemInfo.processorType.ToString());
		CacheData("device_processor_freq", SystemInfo.processorFrequency.ToString());
		CacheData("device_processor_count", SystemInfo.processorCount.ToString());
		// The current releaseVersion enum value is used as an index into ReleaseVersions, and
		// every "p" in that entry becomes "."; for example "1p4p2" would be cached as "1.4.2".
		CacheData("game_version", ReleaseVersion.ReleaseVersions[(int)ReleaseVersion.releaseVersion].Replace("p","."));
	}
	
	public void CacheData(string key, string value)
	{

	}
	
	// Problem Resolution -----------------------------------------------------------------
	// Crash Report
	public void CacheStep(string value)
	{


    }
	
	public void ClearSteps()
	{

    }

    public void ReportError(string message)
    {
      
    }

	public void DisableCrashReport()
	{
      
    }
}
