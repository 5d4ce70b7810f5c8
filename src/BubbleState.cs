/// <summary>EMPTY: at the factory or on its way. READY: at the dragon, shootable.</summary>
public enum BubbleState {
	EMPTY,
	READY
}
