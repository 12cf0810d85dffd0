/// <summary>
/// Holds two named integer constants, 11 and 12, shared across code.
/// </summary>
public class LayerDefinitions {
	public const int TargetBoard = 11;
	public const int DirectionPanel = 12;
}
