using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleManager {

	class AssetBundleRef {
		public AssetBundle assetBundle;
		public string url;
		public int version;
		public AssetBundleRef(string urlStr, int version) {
			url = urlStr;
			this.version = version;
		}
	}	
	
	
	// 缓存所有的AssetBundle下载的标志位信息,key格式:Url_Version
	static Dictionary<string, AssetBundleRef> m_AssetBundleRefs = new Dictionary<string, AssetBundleRef> ();

	//是否加载成功
	static bool m_bLoadSuccessBundle = false;

	static List<BundleInfo> m_BundleInfoList = new List<BundleInfo>();

	public class BundleInfo
    {
		public string name;
		public int version;
		public bool cached;
    }

	public static void AddBundleInfo(string name,int version)
    {
		// A name already present keeps its entry and cached flag, and only its version is
		// overwritten, so the list holds one entry per name.
		BundleInfo info = m_BundleInfoList.Find(x => x.name.Equals(name));
		if(info == null)
        {
			info = new BundleInfo();
			info.name = name;
			info.version = version;
			m_BundleInfoList.Add(info);
		} else
        {
			info.version = version;
        }


    }

	public static int GetBundleNum()
    {
		return m_BundleInfoList.Count;
    }

	public static List<BundleInfo> GetBundleInfoList()
    {
		return m_BundleInfoList;
    }

	public static BundleInfo GetBundleInfo(string name)
	{
		BundleInfo info = m_BundleInfoList.Find(x => x.name.Equals(name));
		if (info == null)
		{
			// A missing name is logged and null is returned, so callers must check the result.
			Debug.LogError("Not Found  BundleInfo");
		}
		return info;
	}

	public static AssetBundle GetAssetBundle(string url, int version)
    {
		AssetBundleRef abRef;
		// For example, url "a" with version 3 gives the key "a_3", which is the same key
		// DownLoadAssetBundle stores under.
		string key = url + "_" + version;
		if (m_AssetBundleRefs.TryGetValue(key, out abRef)) {
			return abRef.assetBundle;
		}
		return null;
    }

	static bool m_LoadStart = false;
	/// <summary>
	/// Only one WWW is tracked at a time, and a new download disposes the previous one.
	/// </summary>
	static WWW m_www = null;

	public static float GetProgress()
    {
		if(m_LoadStart)
        {
			// Before a download, after it finishes or after an error, this returns 0.
			return m_www.progress;
        }
		return 0;
    }



	public static IEnumerator DownLoadAssetBundle(string url, int version)
    {
		string keyName = string.Empty;

		// Callers polling IsLoadSuccess see false until this call finishes.
		m_bLoadSuccessBundle = false;
		keyName = url + "_" + version;

		//使用缓存
		if (m_AssetBundleRefs.ContainsKey(keyName)) {
			m_bLoadSuccessBundle = true;
			yield break;
		}

		//准备新的加载过程
		if (m_www != null) {
			m_www.Dispose();
		}
		m_www = null;

		//WWW加载
		Debug.Log("Downloading : " + keyName);

		m_LoadStart = true;
		m_www = WWW.LoadFromCacheOrDownload(url, version);
		yield return m_www;

		//检测有效性
		if (m_www.error != null) {
			// On error nothing is cached and the success flag stays false, so a later call retries
			// the same key.
			Debug.LogError(m_www.error);
			m_LoadStart = false;
			yield break;
		}


		//记录信息
		AssetBundleRef AssetBundleRef = new AssetBundleRef(url, version);
		AssetBundleRef.assetBundle = m_www.assetBundle;
		m_AssetBundleRefs.Add(keyName, AssetBundleRef);

		m_LoadStart = false;
		m_bLoadSuccessBundle = true;

		if (m_www != null) {
			// The cache already holds the AssetBundle reference taken above, so the WWW can be
			// released.
			m_www.Dispose();
		}
		m_www = null;

		Debug.Log("Downloaded : " + keyName);
	}

	public static bool IsLoadSuccess()
    {
		return m_bLoadSuccessBundle;
    }

	public static bool IsLoadStart() {
		return m_LoadStart;
	}
}
