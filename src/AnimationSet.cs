/*
 * Holds a named group of animations and picks one at random, with each animation's chance set by
 * its weight.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AnimationSet
{
	public string identifier;
	public AnimationInstance[] anims;
	public bool skipable = true;
	
	public AnimationSet(string _identifier, AnimationInstance[] _anims)
	{
		identifier  = _identifier;
		anims 		= _anims;
	}
	
	public AnimationInstance GetRandomAni()
	{
		if(anims.Length == 0)
		{
			Debug.LogError("no animations defined in this set");
			return null;
		}
		
		// Each animation's index is added weight times, so weights 1 and 3 give the list [0,1,1,1]
		// and a 3-in-4 chance for the second; a weight of zero or less never adds its animation.
		List<int> weightList = new List<int>();
		
		int index = 0;
		foreach(AnimationInstance a in anims)
		{
			for(int i=0; i<a.weight; i++)
				weightList.Add(index);
			index++;
		}

		int iRand	= Random.Range(0, weightList.Count);
		int iRes	= weightList[iRand];
		
		return anims[iRes];
	}
}
