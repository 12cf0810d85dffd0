/*
 * Base for effects: StartEffect and EndEffect do nothing, and IsComplete returns false unless a
 * subclass overrides it.
 */
using UnityEngine;

public class NLocalEffect : NGameLoopObject
{
    public NLocalEffect()
    {

    }

    public virtual void StartEffect()
    {
        
    }

    public virtual void EndEffect()
    {
        
    }

    public virtual bool IsComplete()
    {
        return(false);
    }
}
