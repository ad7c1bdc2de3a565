/*
 * Scene action whose text offset is a serialized factor times 45; the default of 1.7 gives 76.5.
 */
using UnityEngine;
using TorvoLor.Adventure;
using TorvoLor.Framework;
using TorvoLor.GeneratedCode;

public class UseSceneActionExtended : TorvoLor.Adventure.UseSceneAction
{
	float _textOffsetScale = 45;

    [SerializeField]
	float _textOffset = 1.7f;

    public override float textOffset
    {
        get
        {
            return _textOffset * _textOffsetScale;
        }
    }
}
