using System;

/// <summary>
/// One mission objective; type holds a GameControler.ObjectiveType value.
/// </summary>
[Serializable]
public class Objective
{
    public int type;
    public int count;
}
