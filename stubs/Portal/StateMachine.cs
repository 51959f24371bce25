// Stand-in for the portal SDK's state machine (State, ClassFiniteStateMachine<T>) that IdnetGui's
// screens are built on: plain own code, one active state at a time.
using System;
using System.Collections.Generic;

public class State {
	// The game's states pass no actions (null, null, null); they override the steps instead.
	public State(Action enter, Action update, Action exit) {
	}

	protected virtual void Enter() {
	}

	protected virtual void Update() {
	}

	protected virtual void Exit() {
	}

	// The machine's way in to the protected steps (subclasses override those).
	internal void EnterState() {
		Enter();
	}

	internal void UpdateState() {
		Update();
	}

	internal void ExitState() {
		Exit();
	}
}

public class ClassFiniteStateMachine<T> where T : State {
	readonly Dictionary<Type, T> states = new Dictionary<Type, T>();

	// Raised with (previous, current) after the old state's Exit and before the new state's Enter,
	// so a handler may tidy up what the new state then shows. previous is null for the first state.
	public event Action<T, T> StateChanged;

	public T ActiveState { get; private set; }

	public Type ActiveType {
		get { return ActiveState == null ? null : ActiveState.GetType(); }
	}

	public void AddState(T state) {
		states[state.GetType()] = state;
	}

	// Does nothing when TState is already active. The new state is active before its Enter runs,
	// so an Enter that asks for its own state again changes nothing.
	public void SetState<TState>() where TState : T {
		T next;
		if (!states.TryGetValue(typeof(TState), out next))
			throw new InvalidOperationException("State " + typeof(TState).Name + " was never added");
		if (ReferenceEquals(ActiveState, next))
			return;
		var previous = ActiveState;
		if (previous != null)
			previous.ExitState();
		ActiveState = next;
		if (StateChanged != null)
			StateChanged(previous, next);
		next.EnterState();
	}

	public void UpdateActiveState() {
		if (ActiveState != null)
			ActiveState.UpdateState();
	}
}
