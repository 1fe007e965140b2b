using UnityEngine;

public static class TransformDeepChildExtension 
{
	/// <summary>
	/// Checks direct children first, then searches depth-first and returns the first match, or
	/// null.
	/// </summary>
	public static Transform FindDeepChild(this Transform aParent, string aName)
	{
		//Normal existing routine
		Transform result = aParent.Find(aName);
		if(result != null)
		{
			return result;
		}
		//If no child with specified name found, search recursively
		foreach(Transform child in aParent)
		{
			result = FindDeepChild(child, aName);
			if(result != null)
			{
				return result;
			}		
		}		
		return null;
	}
}
