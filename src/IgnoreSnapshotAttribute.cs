using System;

/// <summary>
/// A field marked with it is left out of snapshots.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class IgnoreSnapshotAttribute : Attribute
{
}
