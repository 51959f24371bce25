using UnityEngine;
using ControlFreak2;

/// <summary>
/// Walks the player with W/A/S/D relative to where it faces. LeftShift runs, Space jumps, C held
/// crouches, Z lies down or gets up. The flags are read by the body and weapon animations.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class FPScontroller : MonoBehaviour {
	public float walkSpeed = 4f;
	public float runSpeed = 8f;
	public float crouchSpeed = 2f;
	public float proneSpeed = 1f;
	public float jumpSpeed = 6f;
	public float gravity = 20f;

	[HideInInspector]
	public bool grounded, Walking, Running, crouch, prone;

	CharacterController controller;
	float verticalSpeed;

	void Awake() {
		controller = GetComponent<CharacterController>();
	}

	void Update() {
		if (CF2Input.GetKeyDown(KeyCode.Z))
			prone = !prone;
		crouch = CF2Input.GetKey(KeyCode.C) && !prone;

		Vector3 input = Vector3.zero;
		if (CF2Input.GetKey(KeyCode.W)) input += transform.forward;
		if (CF2Input.GetKey(KeyCode.S)) input -= transform.forward;
		if (CF2Input.GetKey(KeyCode.D)) input += transform.right;
		if (CF2Input.GetKey(KeyCode.A)) input -= transform.right;
		input.y = 0;
		Walking = input.magnitude > 0.1f;
		// Only a standing player on the ground runs or jumps.
		bool standing = grounded && !crouch && !prone;
		Running = Walking && standing && CF2Input.GetKey(KeyCode.LeftShift);

		float speed = walkSpeed;
		if (Running) speed = runSpeed;
		if (crouch) speed = crouchSpeed;
		if (prone) speed = proneSpeed;

		if (grounded && verticalSpeed < 0)
			verticalSpeed = -1f;
		if (standing && CF2Input.GetKeyDown(KeyCode.Space))
			verticalSpeed = jumpSpeed;
		verticalSpeed -= gravity * Time.deltaTime;

		Vector3 move = input.normalized * speed + Vector3.up * verticalSpeed;
		controller.Move(move * Time.deltaTime);
		grounded = controller.isGrounded;
	}
}
