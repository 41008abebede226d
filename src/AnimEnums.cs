/// <summary>
/// Choices for a popin animation: its kind, and whether its values are float or Vector3.
/// </summary>
public enum AnimParamValueType {
    Float,
    Vector3
}

public enum AnimType {
    fade,
    move,
    scale,
    shake
}
