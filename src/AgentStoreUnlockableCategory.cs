/*
 * Stores an array of unlockable categories and a dictionary keyed by uid that is built from that
 * array. PopulateData or MakeDictionary must run before the uid lookup and the key or name lists
 * return anything, because Unity does not serialize Dictionary fields. The id lookups scan the
 * array instead, so they work without the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;



[CreateAssetMenu(menuName = "Blue Streak Math/Agent Store Unlockable Category")]
public class AgentStoreUnlockableCategory : ScriptableObject
{

	[SerializeField]
	public UnlockableCategory[] unlockableCategories;


	public Dictionary<string, UnlockableCategory> unlockableCategoryDictionary = new Dictionary<string, UnlockableCategory>();

	public void OnEnable () 
	{
		// Keeps Unity from unloading this asset as unused, so the dictionary built at runtime
		// survives an unload of unused assets.
		hideFlags = HideFlags.DontUnloadUnusedAsset;
	}

	
	public void PopulateData(UnlockableCategory[] unlockableCategories)
	{
		this.unlockableCategories = unlockableCategories;
		MakeDictionary();
	}


	public void MakeDictionary()
	{
		unlockableCategoryDictionary.Clear();
		for (int i = 0; i < unlockableCategories.Length; i++)
		{
			// Dictionary.Add throws on a duplicate or null uid, so each uid in the array must be
			// set and unique; clearing first lets this method run more than once.
			unlockableCategoryDictionary.Add(unlockableCategories[i].uid, unlockableCategories[i]);
		}

	}

	public UnlockableCategory GetUnlockableCategoryByUID(string uID)
	{
		 UnlockableCategory mData = null;
		// Returns null when the trimmed uid is not a key.
		if(unlockableCategoryDictionary.ContainsKey(uID.Trim()))
		{
			mData = unlockableCategoryDictionary[uID.Trim()];
		}
		return mData;
	}

	public List<string> GetUnlockableCategoriesKeys()
	{
		return unlockableCategoryDictionary.Keys.ToList(); 
	}
	
	
	public List<string> GetUnlockableCategoriesName()
	{
		List<UnlockableCategory> unlockableCategoryList = unlockableCategoryDictionary.Values.ToList(); 
		// Dictionary value order is not guaranteed, and Distinct keeps one entry per shared name.
		IEnumerable<string> result =  unlockableCategoryList.Select(x => x.name).Distinct();
		return  result.ToList();
	}
	
	
	
	
	
	public string GetCatergoryNameByID(string id)
	{
		string name = string.Empty;
		for (int i = 0; i < unlockableCategories.Length; i++)
		{
			if(unlockableCategories[i].id == id)
			{
				// This yields the uid of the first entry whose id matches, not a name; it returns
				// an empty string when none matches.
				name = unlockableCategories[i].uid;
				break;
			}
		}
		return name;
	}
	
	public UnlockableCategory GetUnlockableCatergoryByID(string id)
	{
		UnlockableCategory unlockableCategory = null;
		for (int i = 0; i < unlockableCategories.Length; i++)
		{
			if(unlockableCategories[i].id == id)
			{
				unlockableCategory = unlockableCategories[i];
				break;
			}
		}
		return unlockableCategory;
	}
}
