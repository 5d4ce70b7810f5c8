/// <summary>Booster index i (0 to 4) is bubble type 8 + i.</summary>
public class BoosterController {
	public static int GetBubbleType(int boosterIndex){
		return 8 + boosterIndex;
	}

	/// <summary>-1 for a type that is no booster.</summary>
	public static int GetBoosterType(int bubbleType){
		return bubbleType >= 8 && bubbleType <= 12 ? bubbleType - 8 : -1;
	}
}
