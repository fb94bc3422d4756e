/*
 * Marker attribute that takes a type but stores nothing and adds no behavior.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute {
	public MonoPInvokeCallbackAttribute(Type type) {}
}
