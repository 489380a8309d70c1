using System;

/// <summary>
/// Editor metadata for a tile object class: the label and image of its button in the map editor
/// and the sides the image is aligned to.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class EditorClassAttribute : Attribute
{
    public string Label { get; private set; }
    public EditorImage Image { get; private set; }
    public EditorAlign[] Aligns { get; private set; }

    public EditorClassAttribute(string label, EditorImage image, params EditorAlign[] aligns)
    {
        Label = label;
        Image = image;
        Aligns = aligns;
    }
}

public enum EditorImage
{
    WaterSource,
    WaterOasis,
    Destination,
    Boiler,
    Trampoline,
    TrampolineTile,
    Unerpass
}

public enum EditorAlign
{
    Bottom,
    Right
}

/// <summary>
/// The TileObjectType a tile object class is saved as.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class TileObjTypeClassAttribute : Attribute
{
    public TileObjectType Type { get; private set; }

    public TileObjTypeClassAttribute(TileObjectType type)
    {
        Type = type;
    }
}
