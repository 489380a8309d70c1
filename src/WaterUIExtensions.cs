using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills a WaterUI for a water holder: one slot cell (a clone of RequireImage) and one unit cell (a
/// clone of FillImage) per unit the holder takes, laid out in a row. The two templates are hidden
/// once cloned, and WaterUI.ClearAllUI removes the clones again.
/// </summary>
public static class WaterUIExtensions
{
    private static readonly Color emptySlotColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);

    /// <summary>
    /// Destroys the old UI (null allowed) and makes a new one on the canvas with cells for count
    /// units, over worldPos; null when there is no prefab or canvas.
    /// </summary>
    public static WaterUI Remake(this WaterUI old, WaterUI prefab, Canvas canvas, int count, Vector3 worldPos)
    {
        if (old != null)
        {
            Object.Destroy(old.gameObject);
        }
        if (prefab == null || canvas == null)
        {
            return null;
        }

        var ui = Object.Instantiate(prefab, canvas.transform);
        ui.BuildCells(count);
        ui.FollowWorldPos(worldPos);
        return ui;
    }

    /// <summary>
    /// Rebuilds the cells for a holder of count units, so a second call (the editor's truck
    /// capacity) replaces the first set.
    /// </summary>
    public static void BuildCells(this WaterUI ui, int count)
    {
        if (ui.Images == null)
        {
            ui.Images = new List<GameObject>();
        }
        if (ui.BackgroundImage == null)
        {
            ui.BackgroundImage = new List<GameObject>();
        }
        ui.ClearAllUI();

        if (ui.FillImage == null || ui.RequireImage == null)
        {
            return;
        }

        for (int i = 0; i < count; i++)
        {
            GameObject slot = CloneCell(ui.RequireImage, i);
            SetCellColor(slot, emptySlotColor);
            ui.BackgroundImage.Add(slot);

            GameObject unit = CloneCell(ui.FillImage, i);
            unit.SetActive(false);
            ui.Images.Add(unit);
        }
        ui.RequireImage.SetActive(false);
        ui.FillImage.SetActive(false);

        if (ui.Border != null)
        {
            ui.Border.SetActive(false);
        }
        if (ui.WaterIcon != null)
        {
            ui.WaterIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Lights the first amount unit cells in the colour of the water.
    /// </summary>
    public static void ShowAmount(this WaterUI ui, int amount, WaterType type)
    {
        if (ui.Images == null)
        {
            return;
        }
        Color color = type.ToUIColor();
        for (int i = 0; i < ui.Images.Count; i++)
        {
            ui.Images[i].SetActive(i < amount);
            SetCellColor(ui.Images[i], color);
        }
    }

    /// <summary>
    /// Tints the first marked slot cells faintly in the colour of the water; the other slots stay
    /// grey. Destinations mark the units a run will bring.
    /// </summary>
    public static void ShowSlots(this WaterUI ui, int marked, WaterType type)
    {
        if (ui.BackgroundImage == null)
        {
            return;
        }
        Color color = type.ToUIColor(0.5f);
        for (int i = 0; i < ui.BackgroundImage.Count; i++)
        {
            SetCellColor(ui.BackgroundImage[i], i < marked ? color : emptySlotColor);
        }
    }

    /// <summary>
    /// Anchors the UI at the viewport point of a world position, as the map editor places its
    /// water UI, so it stays over the object while the camera moves.
    /// </summary>
    public static void FollowWorldPos(this WaterUI ui, Vector3 worldPos)
    {
        var uiRect = ui.GetComponent<RectTransform>();
        if (uiRect == null || Camera.main == null)
        {
            return;
        }

        Vector3 pos = Camera.main.WorldToViewportPoint(worldPos);
        uiRect.anchorMax = pos;
        uiRect.anchorMin = pos;
    }

    /// <summary>
    /// Purple water is drawn green, as the purple oasis model (Oasis_Green) and the green building
    /// sound show; Pure is white and a colourless mix (0) grey.
    /// </summary>
    public static Color ToUIColor(this WaterType type, float alpha = 1f)
    {
        switch (type)
        {
            case WaterType.Purple:
                return new Color(0.35f, 0.8f, 0.35f, alpha);
            case WaterType.Yellow:
                return new Color(1f, 0.85f, 0.2f, alpha);
            case WaterType.Red:
                return new Color(0.9f, 0.25f, 0.2f, alpha);
            case WaterType.Pure:
                return new Color(1f, 1f, 1f, alpha);
            default:
                return new Color(0.4f, 0.4f, 0.4f, alpha);
        }
    }

    /// <summary>
    /// Places the clone index cells to the right of its template, one cell width apart.
    /// </summary>
    private static GameObject CloneCell(GameObject template, int index)
    {
        GameObject cell = GameObject.Instantiate(template, template.transform.parent);
        cell.SetActive(true);

        var cellRect = cell.GetComponent<RectTransform>();
        var templateRect = template.GetComponent<RectTransform>();
        if (cellRect != null && templateRect != null)
        {
            cellRect.anchoredPosition = templateRect.anchoredPosition + new Vector2(templateRect.rect.size.x * index, 0);
        }
        return cell;
    }

    private static void SetCellColor(GameObject cell, Color color)
    {
        var image = cell.GetComponent<Image>();
        if (image != null)
        {
            image.color = color;
        }
    }
}
