/*
 * Runs optional callbacks so that a null delegate does nothing and any exception it throws is
 * logged through Log.Exception rather than passed to the caller.
 */
using System;

public static class ActionExtensions 
{
    public static void CallAndCatch(this Action action)
    {
        if (action == null)
            return;
        
        try
        {
            action.Invoke();
        }
        catch (Exception e)
        {
            Log.Exception(e);
        }
    }
    
    public static void CallAndCatch<T>(this Action<T> action, T arg)
    {
        if (action == null)
            return;
        
        try
        {
            action.Invoke(arg);
        }
        catch (Exception e)
        {
            Log.Exception(e);
        }
    }
}
