/*
 * Defines an exit area, with text offset 70, that fades the screen out over 0.3 seconds and then
 * loads the level its exit links to.
 */
using System.Collections;
using System.Collections.Generic;
using TorvoLor.Adventure;
using TorvoLor.Framework;
using UnityEngine;
using TorvoLor.GeneratedCode;

public class UseAreaExit : BaseUseAreaExit
{
    public override float textOffset
    {
        get
        {
            return 70;
        }
    }

    protected override void ExitMap(BaseCharacter character)
	{
		StartCoroutine(StartLoading());

		// The fade-out has already begun by this point, because the coroutine runs up to its first
		// yield inside StartCoroutine.
		_isLoading = true;
	}

    IEnumerator StartLoading()
    {
        var timeUntilLevelChange = 0.3f;

        BaseUIManager.Instance.sceneFader.FadeOut(timeUntilLevelChange);
        yield return new WaitForSeconds(timeUntilLevelChange);

        AdventureMain.LevelManager.LoadNextLevel(_exit.otherPlace);
    }
}
