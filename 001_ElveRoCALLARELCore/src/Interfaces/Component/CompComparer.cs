/*
 * Orders components by ascending priority and breaks ties by identifier, using one comparer that
 * Instance creates on first use.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.CALLAREL.Core.Interfaces.Component
{
/// <summary>
/// Compares objects implementing IComponent.
/// </summary>
public class CompComparer : IComparer<IComponent>
{
    private static CompComparer instance;

    /// <summary>
    /// Private, so every caller shares the object returned by Instance.
    /// </summary>
    private CompComparer()
    {            
    }

    public static CompComparer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CompComparer();
            }
            return instance;
        }
    }

    /// <summary>
    /// Priorities 2 and 5 yield -3, so x sorts first; callers use only the sign.
    /// </summary>
    public int Compare(IComponent x, IComponent y)
    {
        int diff = x.Priority - y.Priority;
        if (diff!=0)
        {
            return diff;
        }

        // Equal priorities fall back to identifier order.
        return x.Id.CompareTo(y.Id);        
    }

}
}
