/*
 * Pairs a WeakReference target with a TDelegate or TDelegate<T> method. The shared base holds the
 * target, and each subclass adds one method field of its delegate type.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;


public class WeakDalegateBase
{
    public WeakReference Target;

    public WeakDalegateBase(WeakReference target){
        Target = target;
    }

}

public class WeakDelegate : WeakDalegateBase
{
    public TDelegate Method;

    public WeakDelegate(WeakReference target, TDelegate method)
        : base(target)
    {
        Method = method;
    }
}

public class WeakDelegate<T> : WeakDalegateBase
{
    public TDelegate<T> Method;

    public WeakDelegate(WeakReference target, TDelegate<T> method)
        : base(target)
    {
        Method = method;
    }
}
