using System.Collections.Generic;

/// <summary>
/// Last-in first-out stack of values (CSEC names TStack&lt;TDescriptorPosicion&gt; as
/// TStackedDescPos).
/// </summary>
public class TStack<T> : Stack<T>
{
}
