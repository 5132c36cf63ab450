/*
 * A skin asset holding one sprite array per character rig part, authored in the Unity inspector.
 * GetPartSprites and SetPartSprites give enum-keyed read and write access to those arrays, so
 * callers can work with a part without naming its field. Both methods use the same part-to-field
 * mapping, so a part added to the rig needs a field and a case in each switch.
 */
using UnityEngine;

/// <summary>
/// Unity adds a create entry for this asset under the given menu path, so skins can be made as
/// separate assets in the project.
/// </summary>
[CreateAssetMenu(menuName = "Hero Generations/Character Skin")]
public class CharacterSkin : ScriptableObject {
	public Sprite[] Arm_Back;
	public Sprite[] Arm_Front;
	/// <summary>
	/// Space only puts a visual gap between groups of fields in the inspector and does not affect
	/// data.
	/// </summary>
	[Space]
	public Sprite[] Ear;
	[Space]
	public Sprite[] Elbow_Back;
	public Sprite[] Elbow_Front;
	[Space]
	public Sprite[] Eyes_Closed;
	public Sprite[] Eyes_Neutral;
	[Space]
	public Sprite[] Face_Markings;
	[Space]
	public Sprite[] Facial_Hair;
	[Space]
	public Sprite[] Hair;
	public Sprite[] Hair_Back;
	[Space]
	public Sprite[] Head;
	[Space]
	public Sprite[] Leg_Back;
	public Sprite[] Leg_Front;
	[Space]
	public Sprite[] Mouth_Neutral;
	[Space]
	public Sprite[] Nose;
	[Space]
	public Sprite[] Torso;
	[Space]
	public Sprite[] Waist;

	/// <summary>
	/// Returns the stored array reference rather than a copy, so changing its elements changes this
	/// skin; any part without a case falls to default and yields null.
	/// </summary>
	public Sprite[] GetPartSprites(CharacterRigPart part) {
		Sprite[] sprites = null;
		switch (part) {
		case CharacterRigPart.Arm_Back: sprites = this.Arm_Back;	break;
		case CharacterRigPart.Arm_Front: sprites = this.Arm_Front;	break;
		case CharacterRigPart.Ear: sprites = this.Ear; break;
		case CharacterRigPart.Elbow_Back: sprites = this.Elbow_Back; break;
		case CharacterRigPart.Elbow_Front: sprites = this.Elbow_Front; break;
		case CharacterRigPart.Eyes_Neutral: sprites = this.Eyes_Neutral; break;
		case CharacterRigPart.Eyes_Closed: sprites = this.Eyes_Closed; break;
		case CharacterRigPart.Face_Markings: sprites = this.Face_Markings; break;
		case CharacterRigPart.Facial_Hair: sprites = this.Facial_Hair; break;
		case CharacterRigPart.Hair: sprites = this.Hair; break;
		case CharacterRigPart.Hair_Back: sprites = this.Hair_Back; break;
		case CharacterRigPart.Head: sprites = this.Head; break;
		case CharacterRigPart.Leg_Back: sprites = this.Leg_Back; break;
		case CharacterRigPart.Leg_Front: sprites = this.Leg_Front; break;
		case CharacterRigPart.Mouth_Neutral: sprites = this.Mouth_Neutral; break;
		case CharacterRigPart.Nose: sprites = this.Nose; break; 
		case CharacterRigPart.Torso: sprites = this.Torso; break; 
		case CharacterRigPart.Waist: sprites = this.Waist; break;
		default: break;
		}
		return sprites;
	}

	/// <summary>
	/// Stores the caller's array reference, so later edits to that array show through here; a part
	/// without a case is silently ignored and no field changes.
	/// </summary>
	public void SetPartSprites(CharacterRigPart part, Sprite[] sprites) {
		switch (part) {
		case CharacterRigPart.Arm_Back: this.Arm_Back = sprites;	break;
		case CharacterRigPart.Arm_Front: this.Arm_Front = sprites;	break;
		case CharacterRigPart.Ear: this.Ear = sprites; break;
		case CharacterRigPart.Elbow_Back: this.Elbow_Back = sprites; break;
		case CharacterRigPart.Elbow_Front: this.Elbow_Front = sprites; break;
		case CharacterRigPart.Eyes_Neutral: this.Eyes_Neutral = sprites; break;
		case CharacterRigPart.Eyes_Closed: this.Eyes_Closed = sprites; break;
		case CharacterRigPart.Face_Markings: this.Face_Markings = sprites; break;
		case CharacterRigPart.Facial_Hair: this.Facial_Hair = sprites; break;
		case CharacterRigPart.Hair: this.Hair = sprites; break;
		case CharacterRigPart.Hair_Back: this.Hair_Back = sprites; break;
		case CharacterRigPart.Head: this.Head = sprites; break;
		case CharacterRigPart.Leg_Back: this.Leg_Back = sprites; break;
		case CharacterRigPart.Leg_Front: this.Leg_Front = sprites; break;
		case CharacterRigPart.Mouth_Neutral: this.Mouth_Neutral = sprites; break;
		case CharacterRigPart.Nose: this.Nose = sprites; break; 
		case CharacterRigPart.Torso: this.Torso = sprites; break; 
		case CharacterRigPart.Waist: this.Waist = sprites; break;
		default: break;
		}
	}
}
