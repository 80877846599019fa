/// <summary>
/// Callbacks held by WeakDelegate / WeakDelegate&lt;T&gt; (TDelegateWeakReference.cs).
/// </summary>
public delegate void TDelegate();

public delegate void TDelegate<T>(T arg);
