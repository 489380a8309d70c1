/*
 * Holds a texture offset that the inspector limits to 0..maxValue, together with a list of
 * per-object offset components. Setting TextureOffset stores the value and passes it to
 * SetTextureOffset.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TextureOffsetForTank : MonoBehaviour
{
    // 물 텍스쳐 위치를 바꿔주는 스크립트
    private string ResorceTargetName = "Res";
    public List<TextureOffsetForObject> offsetObjList;
    [SerializeField]
    public float MaxSize = 0;//YmaxSize
    private const float maxValue = 1f;

    [SerializeField]
    [Range(0, maxValue)]
    private float textureOffset = 0f;

    /// <summary>
    /// Setting this property also calls SetTextureOffset. A value typed into the inspector writes
    /// only the serialized field.
    /// </summary>
    public float TextureOffset
    {
        get => textureOffset;
        set
        {
            textureOffset = value;
            SetTextureOffset(value);
        }
    }
    void Awake()
    {
    }

    public void RegisterTank()
    {
    }

    private void RegisterTankDeep(Transform target)
    {
    }

    private void RemoveNoMaterial()
    {
    }

    private void SetTextureOffset(float value)
    {
    }

    private void OnValidate()
    {
    }
}
