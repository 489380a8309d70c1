/*
 * Bakes colours from a list of materials into three 256×256 palette textures: diffuse colour,
 * shadow colour and specular intensity. Each material owns a 16×16-pixel cell. Start builds the
 * textures, fills a 16×16 grid for each from the material pool, paints and saves each as a PNG,
 * then shows them on three preview renderers. Slots past the end of the pool are black.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public class ColorPaletteGenerator : MonoBehaviour
{
    public List<Material> materialPool;

    public Texture2D generatedImageLight;
    public Texture2D generatedImageDark;
    public Texture2D generatedImageSpec;

    public MeshRenderer mapRepLight;
    public MeshRenderer mapRepDark;
    public MeshRenderer mapRepSpec;

    public string mapName;


    private void Start()
    {
        GenerateNewImage();
        PaintAll(generatedImageLight, GenerateColorMap("_DiffuseColor"), "LightMap");
        PaintAll(generatedImageDark, GenerateColorMap("_ShadowColor"), "DarkMap");
        PaintAll(generatedImageSpec, GenerateSpecMap(), "SpecMap");
        AssignTextureToRepresentor();
    }

    private void Update()
    {
    }

    void PaintAll(Texture2D targetTex, Color[,] colorMap, string name)
    {
        // Each call fills from its cell's corner out to the far edge, and later calls overwrite
        // earlier ones. Each pixel therefore ends with the colour of the cell it falls in: pixel
        // (40, 20) keeps colorMap[2, 1].
        for (int i = 0; i < 16; i++)
        {
            for (int j = 0; j < 16; j++)
            {
                PaintColor(targetTex, i * 16, j * 16, 256, 256, colorMap[i, j]);
            }
        }
        // Apply pushes the painted pixels to the GPU so the preview renderers show them.
        targetTex.Apply();
        SaveToTemp(targetTex, name);
    }
    void PaintColor(Texture2D targetTex, int x, int y, int endX, int endY, Color color)
    {
        for (int i = x; i < endX; i++)
        {
            for (int j = y; j < endY; j++)
            {
                targetTex.SetPixel(i, j, color);
            }
        }
    }
    void PaintSpecular(Texture2D targetTex, int x, int y, int endX, int endY, Color color)
    {
        for (int i = x; i < endX; i++)
        {
            for (int j = y; j < endY; j++)
            {
                targetTex.SetPixel(i, j, color);
            }
        }
    }

    Color[,] GenerateColorMap(string target)
    {
        Color[,] result = new Color[16, 16];
        // mat counts across the grid row by row, so material 20 goes to [1, 4], and the first
        // index becomes the x cell.
        int mat = 0;
        for (int r = 0; r < 16; r++)
        {
            for (int c = 0; c < 16; c++)
            {
                if (mat < materialPool.Count)
                {
                    result[r, c] = materialPool[mat].GetColor(target);
                }
                else
                {
                    result[r, c] = Color.black;
                }
                mat++;
            }
        }
        return result;
    }
    Color[,] GenerateSpecMap()
    {
        Color[,] result = new Color[16, 16];
        int mat = 0;
        for (int r = 0; r < 16; r++)
        {
            for (int c = 0; c < 16; c++)
            {
                if (mat < materialPool.Count)
                {
                    // A material counts as specular only when the flag reads exactly 1, and its
                    // intensity becomes a grey of that level.
                    if (materialPool[mat].GetFloat("_ENABLE_SPECULAR") == 1)
                    {
                        float intensity = materialPool[mat].GetFloat("_SpecularIntensity");
                        result[r, c] = new Color(intensity, intensity, intensity);
                    }
                    else
                    {
                        result[r, c] = Color.black;
                    }
                }
                else
                {
                    result[r, c] = Color.black;
                }
                mat++;
            }
        }
        return result;
    }

    void SaveToTemp(Texture2D sampleTex,string tempName)
    {
        // For mapName "City", the light map is written as City_LightMap.png, replacing any earlier
        // file of that name.
        File.WriteAllBytes(Application.persistentDataPath + "/" + mapName + "_" + tempName + ".png", sampleTex.EncodeToPNG());
    }
    void GenerateNewImage()
    {
        generatedImageLight = new Texture2D(256, 256);
        generatedImageLight.name = "LightTexture";
        // Point filtering keeps cell edges sharp instead of blending neighbouring colours.
        generatedImageLight.filterMode = FilterMode.Point;

        generatedImageDark = new Texture2D(256, 256);
        generatedImageDark.name = "DarkTexture";
        generatedImageDark.filterMode = FilterMode.Point;

        generatedImageSpec = new Texture2D(256, 256);
        generatedImageSpec.name = "SpecTexture";
        generatedImageSpec.filterMode = FilterMode.Point;
    }
    void AssignTextureToRepresentor()
    {
        // Reading .material gives each renderer its own material instance, so shared materials
        // aren't changed.
        mapRepLight.material.SetTexture("_MainTex", generatedImageLight);
        mapRepDark.material.SetTexture("_MainTex", generatedImageDark);
        mapRepSpec.material.SetTexture("_MainTex", generatedImageSpec);

    }
}
