using UnityEngine;

/** Class: TutorialTown
  * The town of the tutorial area. In the first generation it always offers a mate, so the first
  * lesson can end in a match; afterwards its mates come from its improvements, as in any town.
  */
public class TutorialTown : Town {
	private bool _firstGeneration = true;

	public LootProducer TributeProducer {
		get { return _tributeProducer; }
	}

	public override void OnNewGenerationStarted() {
		_firstGeneration = false;
		base.OnNewGenerationStarted();
	}

	public override void RefreshMates(bool destroyCurrentMates = false) {
		if (_firstGeneration && _mateCountLimit < 1) {
			_mateCountLimit = 1;
		}
		base.RefreshMates(destroyCurrentMates);
	}
}
