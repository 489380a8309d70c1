using UnityEngine;

/// <summary>
/// Oasis variant of a source. It holds 12 units but its model carries fewer cargo models, so the
/// base rule applies: a model that flies to the truck grows back while the oasis still holds at
/// least as many units as it has models.
/// </summary>
public class WaterOasisBehaviour : WaterSourceBehaviour
{
}
