/*
 * Base for game steps: Run plays a subclass's InnerRun coroutine to its end and then sets
 * AllowNextAction. MakeTileInteractAction picks the interaction step that matches a tile object's
 * type.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class GameAction
{
    public bool AllowNextAction;
    
    /// <summary>
    /// Handles only water destination, water source and boiler types; any other type logs an error
    /// and returns null, so callers must check the result.
    /// </summary>
    public static GameAction MakeTileInteractAction(TileObjectType type, Truck truck, ActionInfo truckInfo, TileObject tileObj, ActionInfo tileInfo, RoadDirection indicatorDir)
    {
        switch (type)
        {
            case TileObjectType.WaterDestination:
                return new GameAction_WaterDestinationInteract(truck, truckInfo, tileObj as WaterDestination, tileInfo, indicatorDir);
            case TileObjectType.WaterSource:
                return new GameAction_WaterSourceInteract(truck, truckInfo, tileObj as WaterSource, tileInfo, indicatorDir);
            case TileObjectType.Boiler:
                return new GameAction_WaterBoilerInteract(truck, truckInfo, tileObj as WaterBoiler, tileInfo, indicatorDir);
        }

        Debug.LogError("Not Implemented at Type " + type);
        return null;
    }
    protected abstract IEnumerator InnerRun();

    public IEnumerator Run()
    {
        yield return InnerRun();
        AllowNextAction = true;
    }
}
