/*
 * Scrolls the renderer's material textures over time: `_offset` grows by `speed` per second and
 * steps back by 1 once past ±1. It is then applied to `_MainTex`, and also to `_BumpMap` when
 * `hasBumpMap` is set.
 */
using UnityEngine;

public class AnimateUVs : MonoBehaviour
{
    Material targetMaterial;
    public Vector2 speed = new Vector2(0.0f, 0.0f);
    Vector2 _offset = new Vector2 (0.0f, 0.0f);
    public bool hasBumpMap = true;
		
    void Awake()
    {
        targetMaterial = GetComponent<Renderer>().material;
    }

    void Update()
    {
        _offset += Time.deltaTime * speed;
        if (_offset.x > 1.0f) _offset.x -= 1.0f;
        if (_offset.x < -1f) _offset.x += 1.0f;
        if (_offset.y > 1f) _offset.y -= 1.0f;
        if (_offset.y < -1f) _offset.y += 1.0f;
        targetMaterial.SetTextureOffset("_MainTex", _offset);
        if (hasBumpMap == true) targetMaterial.SetTextureOffset("_BumpMap", _offset);
		
    }
}
