/*
 * Extends the reset by restoring the sprite direction captured in Start and rewinding to frame
 * zero.
 */
using UnityEngine;

public class PlayerGameCtrl : ItemGameCtrl {

	private Sprite.eDirection spriteDirection;

	protected override void Start() {
		base.Start();
		Sprite s = GetComponent<Sprite>();
		if (s != null) {
			spriteDirection = s.direction;
		}
	}

	public override void resetItem ()
	{
		base.resetItem ();
		Sprite s = GetComponent<Sprite>();
		if (s != null) {
			s.Direction = this.spriteDirection;
			s.CurrentSpriteIdx = 0;
		}
	}
}
