/*
 * Queues actions from any thread and runs them on Unity's main thread in the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

//A utility to run code on the main Unity thread(UI,Play mode, etc)
public class MainThreadDispatcher : MonoBehaviour {
	private List<Action> actions;
	private List<Action> actionsBuffer;

	public static MainThreadDispatcher Instance { get; private set; }

	private bool hasActionsQueued;
	private bool applicationIsFocused;

	void Awake() {
		Instance = this;
		actions = new List<Action>();
		actionsBuffer = new List<Action>();
		hasActionsQueued = false;
		applicationIsFocused = true;
	}

	void Update() {
        if (hasActionsQueued) {
			// The queue is copied and cleared under the lock, then run outside it, so an action
			// can enqueue more work without blocking; that work runs next frame.
			lock (actions) {
				actionsBuffer = new List<Action>(actions);
				actions.Clear();
				hasActionsQueued = false;
			}
			for(int i = 0; i < actionsBuffer.Count; i++) {
				actionsBuffer[i]();
			}
			actionsBuffer.Clear();
		}
	}

	void OnApplicationFocus(bool hasFocus) {
		this.applicationIsFocused = hasFocus;
	}

	public void InvokeOnMain(Action action) {
		lock (actions) {
			actions.Add(action);
			hasActionsQueued = true;
		}
	}

	/// <summary>
	/// While the app is unfocused, the action is dropped, not deferred.
	/// </summary>
	public void InvokeOnMainIfFocused(Action action) {
		if (!this.applicationIsFocused) {
			return;
		}
		lock (actions) {
			actions.Add(action);
			hasActionsQueued = true;
		}
	}
}
