/*
 * A level element that StartButton starts and resets through BroadcastMessage("startItem") and
 * BroadcastMessage("resetItem") on the level root.
 */
public interface IResettableItem
{
	void startItem();
	void resetItem();
}
