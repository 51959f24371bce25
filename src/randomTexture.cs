using UnityEngine;

/// <summary>
/// Dresses a character in one of several texture groups, picked at random when it appears.
/// applyNewTexture puts a given group on (a ragdoll takes the living body's this way).
/// </summary>
public class randomTexture : Photon.MonoBehaviour {
	public TextureGroup[] textureGroups = new TextureGroup[0];
	public Renderer head, body, hands, legs;

	[HideInInspector]
	public int activeTexture;

	void Awake() {
		if (textureGroups.Length > 0)
			applyNewTexture(Random.Range(0, textureGroups.Length));
	}

	[PunRPC]
	public void applyNewTexture(int index) {
		activeTexture = index;
		TextureGroup group = textureGroups[index];
		SetTexture(head, group.head);
		SetTexture(body, group.body);
		SetTexture(hands, group.hands);
		SetTexture(legs, group.legs);
	}

	void SetTexture(Renderer part, Texture texture) {
		if (part && texture)
			part.material.mainTexture = texture;
	}
}
