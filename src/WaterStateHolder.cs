/*
 * Holds one container's water, meaning its amount up to Max, its WaterType and a boiled flag,
 * along with initial values that Reset restores. Both constructors go through Init, which stores
 * the initial values and calls Reset. With a null info, the second constructor leaves every field
 * at its default. IsMixable and IsAcceptable test a pour, while AddWater and SubWater move water
 * with clamping. GenerateInfo copies the current state into the serializable WaterStateInfo.
 * WaterTypeExtension combines types with bitwise AND and cycles four types.
 */
using UnityEngine;
public class WaterStateHolder
{
    private int initAmount;
    private WaterType initWaterType;
    private bool initBoil;
    public WaterType WaterType { get; private set; }
    public bool IsBoiled { get; private set; }
    public int Max { get; set; }
    public int Amount { get; private set; }

    public WaterStateHolder(int max, int initAmount, WaterType waterType, bool boil = false)
    {
        Init(max, initAmount, waterType, boil);
    }

    public WaterStateHolder(WaterStateInfo info)
    {
        if (info == null) return;
        Init(info.Max, info.Amount, info.WaterType, info.IsBoil);
    }

    public void Init(int max, int initAmount, WaterType waterType, bool boil = false)
    {
        initWaterType = waterType;
        this.initAmount = initAmount;
        Max = max;
        initBoil = boil;
        Reset();
    }

    public void Reset()
    {
        Amount = initAmount;
        WaterType = initWaterType;
        IsBoiled = initBoil;
    }
    
    public bool IsMixable(WaterStateHolder water)
    {
        
        // A full holder never accepts more, and a source with no water never mixes.
        if(Amount == Max) return false;

        if(water.Amount > 0)
        {
            WaterType type = water.WaterType.Mix(WaterType);
            // Mixing is a bitwise AND, so this passes when one type's bits contain the other's; an
            // empty holder takes any type.
            if(type == water.WaterType || type == WaterType) return true;

            if(Amount == 0) return true;
        }
        
        return false;
    }

    public bool IsAcceptable(WaterStateHolder water)
    {
        // Stricter than IsMixable: boiled state and type must match exactly.
        if (IsBoiled != water.IsBoiled) return false;
        
        if (Amount == Max) return false;

        if(water.Amount > 0)
        {
            if(water.WaterType == WaterType) return true;
        }
        

        return false;
    }

    public void Boilwater()
    {
        IsBoiled = true;
    }

    public int AddWater(int num, WaterStateHolder water)
    {
        // An empty holder takes the incoming type, otherwise the types are ANDed. The type changes
        // even when no water fits.
        if (Amount == 0) WaterType = water.WaterType;
        else WaterType &= water.WaterType;

        // With Max 5, Amount 3 and num 4, only 2 fit; Amount becomes 5 and 2 is returned.
        int val = Mathf.Min(num, Max- Amount);
        Amount += val;
        // Adding water of a different boiled state leaves the result unboiled.
        if (val > 0 && IsBoiled != water.IsBoiled)
            IsBoiled = false;
        return val;
    }

    public int SubWater(int num)
    {
        // With Amount 2 and num 5, 2 is removed and returned; emptying clears the boiled flag.
        int val = Mathf.Min(num, Amount);
        Amount -= val;
        if(Amount == 0) IsBoiled = false;
        return val;
    }

    public bool IsSameState(WaterStateHolder tWater)
    {
        // Two empty holders match whatever their type or boil flag; Max is never compared.
        if(tWater.Amount == 0 && Amount == 0) return true;
        bool sameAmount = Amount == tWater.Amount;
        bool sameType = WaterType == tWater.WaterType;
        bool sameBoil = IsBoiled == tWater.IsBoiled;
        
        return sameAmount && sameType && sameBoil;
    }

    public WaterStateInfo GenerateInfo()
    {
        return new WaterStateInfo
        {
            Max = Max,
            Amount = Amount,
            IsBoil = IsBoiled,
            WaterType = WaterType,
        };
    }
}


[System.Serializable]
public class WaterStateInfo
{
    public int Max;
    public int Amount;
    public bool IsBoil;
    public WaterType WaterType;
}

public static class WaterTypeExtension
{
    public static WaterType Mix(this WaterType type ,WaterType other)
    {
        return type & other;
    }

    public static WaterType Next(this WaterType type)
    {
        switch (type)
        {
            case WaterType.Purple: return WaterType.Yellow;
            case WaterType.Yellow: return WaterType.Red;
            case WaterType.Red: return WaterType.Pure;
            case WaterType.Pure: return WaterType.Purple;
        }
        // Only the four listed types cycle; any other value throws.
        throw new System.IndexOutOfRangeException();
    }
}
