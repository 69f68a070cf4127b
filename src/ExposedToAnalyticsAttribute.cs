/*
 * Empty marker attribute that can be applied only to methods.
 */
using System;
using UnityEngine;

/// <summary>
/// With Inherited = false, overriding methods don't pick up a base method's mark.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public class ExposedToAnalyticsAttribute : Attribute
{
}
