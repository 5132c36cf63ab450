using UnityEngine;

/** Class: TutorialTown
  * The town of the tutorial area. In the first generation it always offers a mate, so the first
  * lesson can end in a match; afterwards its mates come from its improvements, as in any town,
  * and the first of them opens the town again.
  */
public class TutorialTown : Town {
	private bool _firstGeneration = true;

	public LootProducer TributeProducer {
		get { return _tributeProducer; }
	}

	public override void OnNewGenerationStarted() {
		_firstGeneration = false;
		// the first generation's extra mate slot goes: the limit is counted again from the improvements
		RefreshTownType();
		base.OnNewGenerationStarted();
	}

	public override void RefreshMates(bool destroyCurrentMates = false) {
		if (_firstGeneration && _mateCountLimit < 1) {
			_mateCountLimit = 1;
		}
		base.RefreshMates(destroyCurrentMates);
		// Tutorial1 closes the town once its mate is chosen; the mate a later improvement brings
		// (Tutorial2's farm) opens it again
		if (!_firstGeneration && Mates.Count > 0) {
			Enterable = true;
		}
	}
}
