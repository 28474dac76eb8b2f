/*
 * An awaitable load request: a coroutine that yields it keeps waiting until isDone turns true,
 * then can read asset.
 */
using UnityEngine;

public abstract class WMResourceRequest : CustomYieldInstruction
{
    public override bool keepWaiting
    {
        get { return !isDone; }
    }

    public abstract Object asset { get; }

    public abstract bool isDone { get; }
}
