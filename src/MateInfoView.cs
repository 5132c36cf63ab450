/*
 * Shows one candidate mate's details. Setting TargetMate pushes the character into every child
 * DataBinding, writes the title with a colored difficulty label, shows or hides the mating bonus
 * badge, and passes the character to the child CharacterPreview. Awake must run before TargetMate
 * is set, because the setter writes to the children that Awake finds.
 */
using UnityEngine;
using UnityEngine.UI;

public class MateInfoView : MonoBehaviour {

	Character _targetMate;
	CharacterPreview _characterPreview;
	Text _matingBonusAmountText;
	GameObject _matingBonusBack;

	Text _titleText;
	DataBinding[] _dataBindings;
	public Character TargetMate {
		get {
			return _targetMate;
		}
		set {
			// Assigning the same mate again does nothing, so bindings and preview are not
			// refreshed.
			if(_targetMate != value) {
				_targetMate = value;
				for (int i = 0; i < _dataBindings.Length; i++) {
					_dataBindings[i].Source = _targetMate;
				}

				// Null clears the bindings' source but leaves the title, bonus and preview showing
				// the previous mate.
				if(_targetMate != null) {
                    string matingDifficultyColor = "yellow";
                    // Difficulty 3 or more is cyan and anything lower is yellow; for example, 2
                    // shows yellow.
                    if(_targetMate.MateDifficulty >= 3) {
                        matingDifficultyColor = "cyan";
                    }
                    _titleText.text = ((_targetMate.name+ " | <color=" + matingDifficultyColor+">" + _targetMate.MateDifficultyLevelName())+"</color>");
                    _matingBonusAmountText.text = string.Empty+_targetMate.MatingBonusAmount();
                    // A bonus of zero or less hides the whole badge rather than showing 0.
                    if(_targetMate.MatingBonusAmount() <= 0) {
                        _matingBonusBack.SetActive(false);
                    } else {
                        _matingBonusBack.SetActive(true);
                    }

					_targetMate.ReportPropertyValues();
					_characterPreview.TargetCharacter = _targetMate;
				}
			}
		}
	}

	void Awake () {
		_dataBindings = GetComponentsInChildren<DataBinding>();
		_titleText = transform.Find("Title").GetComponent<Text>();

        _matingBonusBack = transform.Find("BonusBack").gameObject;
        _matingBonusAmountText = transform.Find("BonusBack").Find("BonusIcon").Find("MatingBonusAmountText").GetComponent<Text>();
		
		_characterPreview = GetComponentInChildren<CharacterPreview>();
	}
}
