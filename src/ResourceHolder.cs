/*
 * Maps each ModelResourceType to a prefab path under Resources and loads it on demand, keeping
 * found prefabs in a static cache so each is loaded from Resources once. GetModelResourceObject
 * checks the cache first, then builds the path with GetModelFileName, which puts the Prefab/
 * folder in front of every table entry. GetObstacleType turns a one-based obstacle number into the
 * matching Obstacle enum value.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ResourceHolder {
    /// <summary>
    /// Prefix added to every table entry in GetModelFileName, so all paths resolve inside a Prefab
    /// folder.
    /// </summary>
    static readonly string PrefabPath = "Prefab/";
    /// <summary>
    /// Folder inside the Prefab folder, used only by the IceRoad entry.
    /// </summary>
    static readonly string NewPrefabPath = "NewPrefab/";

    static readonly string NewPrefabPlusPath = "NewPrefab+/";
    static readonly string PrefabSuperEarth = "Prefabs_SuperEarth/";
    /// <summary>
    /// Folder inside the Prefab folder that holds most of the models, grouped into Resources,
    /// Gimmicks, Buildings and Roads subfolders.
    /// </summary>
    static readonly string NewSEPrefab = "NewSuperEarth/";

    /// <summary>
    /// Cache of loaded prefabs keyed by type; it is static and nothing here removes entries, so
    /// they live for the whole run.
    /// </summary>
    static Dictionary<ModelResourceType, GameObject> holdedResource = new Dictionary<ModelResourceType, GameObject>();

    /// <summary>
    /// Several types share a path, such as the plain and boil destinations of each color and level,
    /// and the left and right curves, so those types load the same prefab, though each type gets
    /// its own cache entry. Entries without a subfolder, such as the road start and end points and
    /// the water boiler, sit directly in the Prefab folder.
    /// </summary>
    static Dictionary<ModelResourceType, string> ResourceNameList = new Dictionary<ModelResourceType, string>
    {
        { ModelResourceType.None,           "TileObjectPrefab_None" },

        { ModelResourceType.WaterSource_Blue_1,            $"{NewSEPrefab}" + "Resources/Resource_White_Lv1" },
        { ModelResourceType.WaterSource_Blue_2,            $"{NewSEPrefab}" + "Resources/Resource_White_Lv2" },
        { ModelResourceType.WaterSource_Blue_3,            $"{NewSEPrefab}" + "Resources/Resource_White_Lv3" },

        { ModelResourceType.WaterSource_Yellow_1,          $"{NewSEPrefab}" + "Resources/Resource_Yellow_Lv1" },
        { ModelResourceType.WaterSource_Yellow_2,          $"{NewSEPrefab}" + "Resources/Resource_Yellow_Lv2" },
        { ModelResourceType.WaterSource_Yellow_3,          $"{NewSEPrefab}" + "Resources/Resource_Yellow_Lv3" },

        { ModelResourceType.WaterSource_Red_1,             $"{NewSEPrefab}" + "Resources/Resource_Red_Lv1" },
        { ModelResourceType.WaterSource_Red_2,             $"{NewSEPrefab}" + "Resources/Resource_Red_Lv2" },
        { ModelResourceType.WaterSource_Red_3,             $"{NewSEPrefab}" + "Resources/Resource_Red_Lv3" },

        { ModelResourceType.WaterSource_Purple_1,          $"{NewSEPrefab}" + "Resources/Resource_Purple_Lv1" },
        { ModelResourceType.WaterSource_Purple_2,          $"{NewSEPrefab}" + "Resources/Resource_Purple_Lv2" },
        { ModelResourceType.WaterSource_Purple_3,          $"{NewSEPrefab}" + "Resources/Resource_Purple_Lv3" },

        { ModelResourceType.WaterOasis_Blue,                $"{NewSEPrefab}" + "Gimmicks/Oasis_White" },
        { ModelResourceType.WaterOasis_Red,                 $"{NewSEPrefab}" + "Gimmicks/Oasis_Red" },
        { ModelResourceType.WaterOasis_Yellow,              $"{NewSEPrefab}" + "Gimmicks/Oasis_Yellow" },
        { ModelResourceType.WaterOasis_Purple,              $"{NewSEPrefab}" + "Gimmicks/Oasis_Green" },

        { ModelResourceType.WaterDestination_Blue_1,     $"{NewSEPrefab}" + "Buildings/Building_White_Lv1" },
        { ModelResourceType.WaterDestination_Blue_2,     $"{NewSEPrefab}" + "Buildings/Building_White_Lv2" },
        { ModelResourceType.WaterDestination_Blue_3,     $"{NewSEPrefab}" + "Buildings/Building_White_Lv3" },

        { ModelResourceType.WaterDestination_Yellow_1,   $"{NewSEPrefab}" + "Buildings/Building_Yellow_Lv1" },
        { ModelResourceType.WaterDestination_Yellow_2,   $"{NewSEPrefab}" + "Buildings/Building_Yellow_Lv2" },
        { ModelResourceType.WaterDestination_Yellow_3,   $"{NewSEPrefab}" + "Buildings/Building_Yellow_Lv3" },

        { ModelResourceType.WaterDestination_Red_1,      $"{NewSEPrefab}" + "Buildings/Building_Red_Lv1" },
        { ModelResourceType.WaterDestination_Red_2,      $"{NewSEPrefab}" + "Buildings/Building_Red_Lv2" },
        { ModelResourceType.WaterDestination_Red_3,      $"{NewSEPrefab}" + "Buildings/Building_Red_Lv3" },

        { ModelResourceType.WaterDestination_Purple_1,   $"{NewSEPrefab}" + "Buildings/Building_Purple_Lv1" },
        { ModelResourceType.WaterDestination_Purple_2,   $"{NewSEPrefab}" + "Buildings/Building_Purple_Lv2" },
        { ModelResourceType.WaterDestination_Purple_3,   $"{NewSEPrefab}" + "Buildings/Building_Purple_Lv3" },

        { ModelResourceType.WaterBoilDestination_Blue_1,     $"{NewSEPrefab}" + "Buildings/Building_White_Lv1" },
        { ModelResourceType.WaterBoilDestination_Blue_2,     $"{NewSEPrefab}" + "Buildings/Building_White_Lv2" },
        { ModelResourceType.WaterBoilDestination_Blue_3,     $"{NewSEPrefab}" + "Buildings/Building_White_Lv3" },

        { ModelResourceType.WaterBoilDestination_Yellow_1,   $"{NewSEPrefab}" + "Buildings/Building_Yellow_Lv1" },
        { ModelResourceType.WaterBoilDestination_Yellow_2,   $"{NewSEPrefab}" + "Buildings/Building_Yellow_Lv2" },
        { ModelResourceType.WaterBoilDestination_Yellow_3,   $"{NewSEPrefab}" + "Buildings/Building_Yellow_Lv3" },

        { ModelResourceType.WaterBoilDestination_Red_1,      $"{NewSEPrefab}" + "Buildings/Building_Red_Lv1" },
        { ModelResourceType.WaterBoilDestination_Red_2,      $"{NewSEPrefab}" + "Buildings/Building_Red_Lv2" },
        { ModelResourceType.WaterBoilDestination_Red_3,      $"{NewSEPrefab}" + "Buildings/Building_Red_Lv3" },

        { ModelResourceType.WaterBoilDestination_Purple_1,   $"{NewSEPrefab}" + "Buildings/Building_Purple_Lv1" },
        { ModelResourceType.WaterBoilDestination_Purple_2,   $"{NewSEPrefab}" + "Buildings/Building_Purple_Lv2" },
        { ModelResourceType.WaterBoilDestination_Purple_3,   $"{NewSEPrefab}" + "Buildings/Building_Purple_Lv3" },

        { ModelResourceType.Road_Straight,      $"{NewSEPrefab}" + "Roads/Road_Straight" },
        { ModelResourceType.Road_Curve_Left,    $"{NewSEPrefab}" + "Roads/Road_Curve" },
        { ModelResourceType.Road_Curve_Right,   $"{NewSEPrefab}" + "Roads/Road_Curve" },
        { ModelResourceType.Road_End,           $"{NewSEPrefab}" + "Roads/Road_End" },
        { ModelResourceType.Road_StartPoint,    $"RoadStartPrefab" },
        { ModelResourceType.Road_EndPoint,      $"RoadEndPrefab" },

        { ModelResourceType.WaterBoiler,    $"WaterBoiler" },

        { ModelResourceType.Trampoline,         $"{NewSEPrefab}" + "Gimmicks/Gimmick_JumpPad" },
        { ModelResourceType.Tunnel,             $"{NewSEPrefab}" + "Gimmicks/Gimmick_Tunnel" },
        { ModelResourceType.IceRoad,            $"{NewPrefabPath}" + "Challenges/Challenge_Junction" },

        { ModelResourceType.Obstacle1,           $"Obstacles/Obstacles_Water" },
        { ModelResourceType.Obstacle2,           $"Obstacles/Obstacle_Big_0.5" },
        { ModelResourceType.Obstacle3,           $"Obstacles/Obstacle_Big_1" },
        { ModelResourceType.Obstacle4,           $"Obstacles/Obstacle_Big_1.5" },
        { ModelResourceType.Obstacle5,           $"Obstacles/Obstacle_Mix_1" },
        { ModelResourceType.Obstacle6,           $"Obstacles/Obstacle_Mix_2" },
        { ModelResourceType.Obstacle7,           $"Obstacles/Obstacle_Small2" },
        { ModelResourceType.Obstacle8,           $"Obstacles/Obstacle_small_1" },
        { ModelResourceType.Obstacle9,           $"Obstacles/Obstacle_rock1" },
        { ModelResourceType.Obstacle10,           $"Obstacles/Obstacle_rock2" },
        { ModelResourceType.Obstacle11,           $"Obstacles/Obstacle_rock3" },
        { ModelResourceType.Obstacle12,           $"Obstacles/Obstacle_rock4" },
    };


    /// <summary>
    /// Matches the twelve Obstacle entries in the table, Obstacle1 through Obstacle12.
    /// </summary>
    public static int ObstacleCount = 12;

    public static GameObject GetModelResourceObject(ModelResourceType type)
    {
        // A cached prefab is returned without touching Resources.
        if (holdedResource.ContainsKey(type))
        {
            return holdedResource[type];
        }

        // Resources.Load returns null when no prefab exists at the path or the asset is not a
        // GameObject.
        var resObj = Resources.Load<GameObject>(GetModelFileName(type));
        // Only found prefabs are cached; a missing one returns null and is looked up again on the
        // next call.
        if (resObj != null)
        {
            holdedResource.Add(type, resObj);
            return resObj;
        }
        else
        {
            return null;
        }

    }

    public static ModelResourceType GetObstacleType(int num)
    {
        var value = ModelResourceType.Obstacle1;
        // Counts on from Obstacle1 by enum value, so 1 gives Obstacle1 and 3 gives the value two
        // after it.
        value += num - 1;
        // A number of 0 or less would land before Obstacle1 and is clamped to it.
        if (value < ModelResourceType.Obstacle1) return ModelResourceType.Obstacle1;
        return value;
    }

    static string GetModelFileName(ModelResourceType type)
    {
        // A type missing from the table gets an empty path instead of the Prefab prefix.
        if (ResourceNameList.ContainsKey(type))
            return $"{PrefabPath}" + ResourceNameList[type];
        else
            return "";
    }


}
