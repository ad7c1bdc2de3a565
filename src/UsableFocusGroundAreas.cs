/*
 * Sets fixed alpha values for the focus ground: a range of 0.1 to 0.4 and a not-focused modifier
 * of 1.
 */
using TorvoLor.Framework;
using TorvoLor.Core;
using TorvoLor.GeneratedCode;
using UnityEngine;

public class UsableFocusGroundAreas : UsableFocusGround
{
	protected override float alphaModifierOnNotFocused 
	{
		get
		{
			return 1;
		}
	}

	protected override float minAlpha
	{
		get
		{ 
			return 0.1f; 
		}
	}

	protected override float maxAlpha
	{
		get 
		{ 	
			return 0.4f; 
		}
	}
}
