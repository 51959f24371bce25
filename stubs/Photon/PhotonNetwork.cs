// Stand-in for Photon PUN classic's PhotonNetwork (a game's server, not rebuilt): one local client,
// no network. Connecting succeeds at once, a created room holds the local player (its master) and any
// remote entries the host adds, RPCs run here when they target the local client, and PUN's callbacks
// are sent by name to every script in the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork {
	public const int MAX_VIEW_IDS = 1000;

	static bool isConnected;
	static bool inLobby;
	static Room currentRoom;
	static PhotonPlayer localPlayer;
	static List<PhotonPlayer> remotePlayers;
	static int masterId;
	static int lastActorNr;
	static double connectTime;
	static Dictionary<int, PhotonView> views;
	static Dictionary<int, int> lastViewSubIds;
	static ServerSettings serverSettings;

	static readonly Dictionary<Type, List<MethodInfo>> rpcMethodCache = new Dictionary<Type, List<MethodInfo>>();
	static readonly Dictionary<string, MethodInfo> callbackCache = new Dictionary<string, MethodInfo>();

	static PhotonNetwork() {
		EngineLoop.Resetting += ResetState;
		ResetState();
	}

	static void ResetState() {
		isConnected = false;
		inLobby = false;
		currentRoom = null;
		localPlayer = new PhotonPlayer(true, -1, "");
		remotePlayers = new List<PhotonPlayer>();
		masterId = 0;
		lastActorNr = 0;
		connectTime = 0;
		views = new Dictionary<int, PhotonView>();
		lastViewSubIds = new Dictionary<int, int>();
		serverSettings = new ServerSettings();
		gameVersion = null;
		CloudRegion = CloudRegionCode.none;
		AuthValues = null;
	}

	// ---- connection ----

	/// <summary>The version string of the last connect call (clients meet only with the same one).</summary>
	public static string gameVersion { get; set; }

	/// <summary>The region of the connection (kept after a disconnect; none before the first connect).</summary>
	public static CloudRegionCode CloudRegion { get; private set; }

	/// <summary>Authentication sent with the next connect; the stand-in keeps it and accepts anyone.</summary>
	public static AuthenticationValues AuthValues { get; set; }

	public static ServerSettings PhotonServerSettings {
		get { return serverSettings; }
	}

	public static bool connected {
		get { return isConnected; }
	}

	public static string connectionStateDetailed {
		get {
			if (!isConnected) {
				return "PeerCreated";
			}
			if (currentRoom != null) {
				return "Joined";
			}
			return inLobby ? "JoinedLobby" : "ConnectedToMaster";
		}
	}

	/// <summary>Connects to the given region at once and joins the lobby.</summary>
	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) {
		return Connect(region, true, gameVersion);
	}

	/// <summary>Connects at once, to the settings' PreferredRegion (while connected: the region stays).</summary>
	public static bool ConnectUsingSettings(string gameVersion) {
		return Connect(serverSettings.PreferredRegion, false, gameVersion);
	}

	/// <summary>A connect call while connected (the stand-in has no connecting state to refuse it)
	/// keeps the connection and takes the new version, and the region when one is given.</summary>
	static bool Connect(CloudRegionCode region, bool regionGiven, string version) {
		PhotonNetwork.gameVersion = version;
		if (isConnected) {
			if (regionGiven) {
				CloudRegion = region;
			}
			return true;
		}
		isConnected = true;
		CloudRegion = region;
		connectTime = Time.unscaledTime;
		inLobby = true;
		return true;
	}

	/// <summary>Leaves the room if in one and sends OnDisconnectedFromPhoton to all scripts.</summary>
	public static void Disconnect() {
		if (!isConnected) {
			return;
		}
		if (currentRoom != null) {
			LeftRoomCleanup();
		}
		isConnected = false;
		inLobby = false;
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	/// <summary>Server time in seconds: the stand-in server's clock counts unscaled time from the
	/// connect; 0 while disconnected.</summary>
	public static double time {
		get {
			if (!isConnected) {
				return 0;
			}
			return Time.unscaledTime - connectTime;
		}
	}

	// ---- players ----

	/// <summary>The local player (ID -1 outside a room).</summary>
	public static PhotonPlayer player {
		get { return localPlayer; }
	}

	internal static int MasterClientId {
		get { return masterId; }
	}

	/// <summary>The room's master client; null outside a room.</summary>
	public static PhotonPlayer masterClient {
		get { return currentRoom != null ? PhotonPlayer.Find(masterId) : null; }
	}

	/// <summary>True in a room while the local player is its master; false outside rooms.</summary>
	public static bool isMasterClient {
		get { return masterId != 0 && masterId == localPlayer.ID; }
	}

	/// <summary>All players by actor number (the local one first); only the local player outside a room.</summary>
	public static PhotonPlayer[] playerList {
		get {
			List<PhotonPlayer> list = new List<PhotonPlayer>();
			list.Add(localPlayer);
			if (currentRoom != null) {
				list.AddRange(remotePlayers);
				list.Sort((a, b) => a.ID.CompareTo(b.ID));
			}
			return list.ToArray();
		}
	}

	// ---- host side: remote players as plain entries ----

	/// <summary>Host: a remote player joins the local client's room. asMaster makes it the master
	/// client (sends OnMasterClientSwitched); no code runs for it.</summary>
	public static PhotonPlayer AddRemotePlayer(string nickName, bool asMaster = false) {
		if (currentRoom == null) {
			throw new InvalidOperationException("AddRemotePlayer: the local client is not in a room.");
		}
		PhotonPlayer p = new PhotonPlayer(false, ++lastActorNr, nickName);
		remotePlayers.Add(p);
		if (asMaster) {
			masterId = p.ID;
			SendMonoMessage("OnMasterClientSwitched", p);
		}
		return p;
	}

	/// <summary>Host: a remote player leaves. If it was master, the lowest actor number left (the local
	/// player) becomes master and OnMasterClientSwitched is sent.</summary>
	public static void RemoveRemotePlayer(PhotonPlayer remote) {
		if (remote == null || !remotePlayers.Contains(remote)) {
			throw new ArgumentException("RemoveRemotePlayer: not a remote player in this room: " + remote);
		}
		bool wasMaster = remote.IsMasterClient;
		remotePlayers.Remove(remote);
		if (wasMaster) {
			masterId = playerList[0].ID;
			SendMonoMessage("OnMasterClientSwitched", masterClient);
		}
	}

	// ---- rooms ----

	public static Room room {
		get { return currentRoom; }
	}

	public static bool inRoom {
		get { return currentRoom != null; }
	}

	/// <summary>Makes the local player (actor 1) the master of a new room with the options' custom
	/// properties; sends OnJoinedRoom.</summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		if (!isConnected || currentRoom != null) {
			Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		inLobby = false;
		remotePlayers.Clear();
		lastActorNr = 1;
		localPlayer.ID = 1;
		masterId = 1;
		currentRoom = new Room(roomOptions);
		SendMonoMessage("OnJoinedRoom");
		return true;
	}

	static void LeftRoomCleanup() {
		foreach (PhotonView view in new List<PhotonView>(views.Values)) {
			if (view != null && view.isRuntimeInstantiated) {
				UnityEngine.Object.Destroy(view.gameObject);
			}
		}
		List<int> gone = new List<int>();
		foreach (KeyValuePair<int, PhotonView> pair in views) {
			if (pair.Value == null || pair.Value.isRuntimeInstantiated) {
				gone.Add(pair.Key);
			}
		}
		foreach (int id in gone) {
			views.Remove(id);
		}
		lastViewSubIds.Remove(localPlayer.ID);
		currentRoom = null;
		remotePlayers.Clear();
		masterId = 0;
		localPlayer.ID = -1;
	}

	// ---- instantiation ----

	/// <summary>Copies the prefab Resources.Load finds under prefabName; each of its PhotonViews gets a
	/// new view id owned by the local player before the copy wakes.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) {
		if (!isConnected || currentRoom == null) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
			return null;
		}
		return DoInstantiate(prefabName, position, rotation, localPlayer.ID);
	}

	/// <summary>As Instantiate, but the views belong to the room (the master controls them); only the
	/// master client may call it.</summary>
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) {
		if (!isConnected || currentRoom == null) {
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
			return null;
		}
		if (!isMasterClient) {
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
			return null;
		}
		return DoInstantiate(prefabName, position, rotation, 0);
	}

	static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, int ownerId) {
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
		if (prefabViews.Length == 0) {
			Debug.LogError("Failed to Instantiate prefab:" + prefabName + ". Prefab must have a PhotonView component.");
			return null;
		}
		int[] ids = new int[prefabViews.Length];
		for (int i = 0; i < ids.Length; i++) {
			ids[i] = AllocateViewID(ownerId);
		}
		// As PUN does: the prefab's views carry the new ids while it is copied, so the copy's scripts
		// see them from Awake on; the prefab gets its own values back afterwards.
		int[] savedIds = new int[prefabViews.Length];
		int[] savedOwners = new int[prefabViews.Length];
		bool[] savedRuntime = new bool[prefabViews.Length];
		for (int i = 0; i < prefabViews.Length; i++) {
			PhotonView v = prefabViews[i];
			savedIds[i] = v.viewID;
			savedOwners[i] = v.ownerId;
			savedRuntime[i] = v.isRuntimeInstantiated;
			v.viewID = ids[i];
			v.ownerId = ownerId;
			v.isRuntimeInstantiated = true;
		}
		try {
			return UnityEngine.Object.Instantiate<GameObject>(prefab, position, rotation);
		} finally {
			for (int i = 0; i < prefabViews.Length; i++) {
				PhotonView v = prefabViews[i];
				v.viewID = savedIds[i];
				v.ownerId = savedOwners[i];
				v.isRuntimeInstantiated = savedRuntime[i];
			}
		}
	}

	/// <summary>Destroys a networked GameObject (in a room only when its view is ours or we are master
	/// for an owner who left).</summary>
	public static void Destroy(GameObject targetGo) {
		RemoveInstantiatedGO(targetGo);
	}

	public static void Destroy(PhotonView targetView) {
		if (targetView == null) {
			Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
			return;
		}
		RemoveInstantiatedGO(targetView.gameObject);
	}

	static void RemoveInstantiatedGO(GameObject go) {
		if (!isConnected) {
			Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
			return;
		}
		if (go == null) {
			Debug.LogError("Failed to 'network-remove' GameObject because it's null.");
			return;
		}
		PhotonView[] goViews = go.GetComponentsInChildren<PhotonView>(true);
		if (goViews.Length == 0) {
			Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + go);
			return;
		}
		if (currentRoom != null && !goViews[0].isMine) {
			Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + goViews[0]);
			return;
		}
		foreach (PhotonView v in goViews) {
			UnregisterView(v);
		}
		UnityEngine.Object.Destroy(go);
	}

	// ---- views ----

	internal static int AllocateViewID(int ownerId) {
		int last;
		lastViewSubIds.TryGetValue(ownerId, out last);
		int offset = ownerId * MAX_VIEW_IDS;
		for (int i = 1; i < MAX_VIEW_IDS; i++) {
			int sub = (last + i) % MAX_VIEW_IDS;
			if (sub == 0) {
				continue;
			}
			int id = offset + sub;
			if (FindView(id) == null) {
				lastViewSubIds[ownerId] = sub;
				return id;
			}
		}
		throw new InvalidOperationException("AllocateViewID() failed. User " + ownerId + " is out of subIds, as all viewIDs are used.");
	}

	internal static void RegisterView(PhotonView view) {
		PhotonView existing;
		if (views.TryGetValue(view.viewID, out existing) && existing != null && !ReferenceEquals(existing, view)) {
			Debug.LogError("PhotonView ID duplicate found: " + view.viewID + ". New: " + view + " old: " + existing + ". Maybe one wasn't destroyed on scene load?! Check for 'DontDestroyOnLoad'. Destroying old entry, adding new.");
		}
		views[view.viewID] = view;
	}

	internal static void UnregisterView(PhotonView view) {
		PhotonView existing;
		if (views.TryGetValue(view.viewID, out existing) && ReferenceEquals(existing, view)) {
			views.Remove(view.viewID);
		}
	}

	internal static PhotonView FindView(int viewID) {
		PhotonView view;
		if (!views.TryGetValue(viewID, out view)) {
			return null;
		}
		if (view == null) {
			views.Remove(viewID);
			return null;
		}
		return view;
	}

	// ---- RPCs ----

	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters) {
		if (!isConnected) {
			Debug.LogError("Could not execute RPC " + methodName + ". Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
			return;
		}
		if (currentRoom == null) {
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
			return;
		}
		bool here;
		switch (target) {
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				here = true;
				break;
			case PhotonTargets.MasterClient:
				here = isMasterClient;
				break;
			default:
				here = false;
				break;
		}
		if (here) {
			ExecuteRpc(view, methodName, parameters ?? new object[0]);
		}
	}

	/// <summary>An RPC to one player: the local one is reached as All targets are; a remote entry in the
	/// room keeps it in its ReceivedRpcs and, as with Others, no code runs for it.</summary>
	internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] parameters) {
		if (targetPlayer == null) {
			Debug.LogError("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call.");
			return;
		}
		if (!targetPlayer.IsLocal && currentRoom != null) {
			targetPlayer.ReceivedRpcs.Add(methodName + "(" + string.Join(", ", parameters ?? new object[0]) + ")");
		}
		RPC(view, methodName, targetPlayer.IsLocal ? PhotonTargets.All : PhotonTargets.Others, parameters);
	}

	static void ExecuteRpc(PhotonView view, string methodName, object[] args) {
		PhotonMessageInfo info = new PhotonMessageInfo();
		int receivers = 0;
		foreach (UnityEngine.MonoBehaviour mb in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>()) {
			if (mb == null) {
				continue;
			}
			foreach (MethodInfo method in RpcMethods(mb.GetType())) {
				if (method.Name != methodName) {
					continue;
				}
				object[] callArgs = RpcArguments(method, args, info);
				if (callArgs == null) {
					continue;
				}
				receivers++;
				object result;
				try {
					result = method.Invoke(mb, callArgs);
				} catch (TargetInvocationException e) {
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					throw;
				}
				IEnumerator routine = result as IEnumerator;
				if (routine != null) {
					mb.StartCoroutine(routine);
				}
			}
		}
		if (receivers == 0) {
			List<string> types = new List<string>();
			foreach (object a in args) {
				types.Add(a == null ? "null" : a.GetType().Name);
			}
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + string.Join(", ", types));
		}
	}

	/// <summary>[PunRPC] methods of a script type, public or not, from the whole class chain
	/// (an override counted once).</summary>
	static List<MethodInfo> RpcMethods(Type type) {
		List<MethodInfo> list;
		if (rpcMethodCache.TryGetValue(type, out list)) {
			return list;
		}
		list = new List<MethodInfo>();
		HashSet<MethodInfo> seenBases = new HashSet<MethodInfo>();
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!m.IsDefined(typeof(PunRPC), true)) {
					continue;
				}
				if (!seenBases.Add(m.GetBaseDefinition())) {
					continue;
				}
				list.Add(m);
			}
		}
		rpcMethodCache[type] = list;
		return list;
	}

	/// <summary>The call's arguments when they fit the method (a null fits any parameter; a trailing
	/// PhotonMessageInfo is added; a single object[] parameter takes them all), else null.</summary>
	static object[] RpcArguments(MethodInfo method, object[] args, PhotonMessageInfo info) {
		ParameterInfo[] ps = method.GetParameters();
		if (ps.Length == args.Length) {
			return ArgumentsFit(ps, args) ? Converted(ps, args, args.Length) : null;
		}
		if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)) {
			if (!ArgumentsFit(ps, args)) {
				return null;
			}
			object[] withInfo = Converted(ps, args, ps.Length);
			withInfo[ps.Length - 1] = info;
			return withInfo;
		}
		if (ps.Length == 1 && ps[0].ParameterType == typeof(object[])) {
			return new object[] { args };
		}
		return null;
	}

	static bool ArgumentsFit(ParameterInfo[] ps, object[] args) {
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == null) {
				continue;
			}
			Type pt = ps[i].ParameterType;
			Type at = args[i].GetType();
			if (!pt.IsAssignableFrom(at) && !(pt.IsEnum && Enum.GetUnderlyingType(pt).IsAssignableFrom(at))) {
				return false;
			}
		}
		return true;
	}

	static object[] Converted(ParameterInfo[] ps, object[] args, int length) {
		object[] result = new object[length];
		for (int i = 0; i < args.Length; i++) {
			Type pt = ps[i].ParameterType;
			object a = args[i];
			if (a != null && pt.IsEnum && !pt.IsInstanceOfType(a)) {
				a = Enum.ToObject(pt, a);
			}
			result[i] = a;
		}
		return result;
	}

	// ---- callbacks ----

	internal static void SendMonoMessage(string methodName) {
		SendMonoMessage(methodName, null, false);
	}

	internal static void SendMonoMessage(string methodName, object arg) {
		SendMonoMessage(methodName, arg, true);
	}

	/// <summary>Calls the method of that name (public or not, no parameter or one) on every script of
	/// the active scene objects; an IEnumerator result is started as a coroutine.</summary>
	static void SendMonoMessage(string methodName, object arg, bool hasArg) {
		UnityEngine.MonoBehaviour[] scripts = UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>();
		foreach (UnityEngine.MonoBehaviour mb in scripts) {
			if (mb == null) {
				continue;
			}
			MethodInfo method = CallbackMethod(mb.GetType(), methodName);
			if (method == null) {
				continue;
			}
			ParameterInfo[] ps = method.GetParameters();
			object[] callArgs = null;
			if (ps.Length == 1) {
				if (hasArg && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) {
					continue;
				}
				callArgs = new object[] { hasArg ? arg : null };
			}
			try {
				IEnumerator routine = method.Invoke(mb, callArgs) as IEnumerator;
				if (routine != null) {
					mb.StartCoroutine(routine);
				}
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}
	}

	static MethodInfo CallbackMethod(Type type, string methodName) {
		string key = type.AssemblyQualifiedName + "|" + methodName;
		MethodInfo found;
		if (callbackCache.TryGetValue(key, out found)) {
			return found;
		}
		for (Type t = type; t != null && found == null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name == methodName && m.GetParameters().Length <= 1) {
					found = m;
					break;
				}
			}
		}
		callbackCache[key] = found;
		return found;
	}

	// ---- custom property helpers ----

	/// <summary>Merges the string keys of source into target (a null value removes the key) and
	/// returns what was applied.</summary>
	internal static Hashtable MergeStringKeys(Hashtable target, Hashtable source) {
		Hashtable applied = new Hashtable();
		foreach (KeyValuePair<object, object> pair in source) {
			if (!(pair.Key is string)) {
				continue;
			}
			applied[pair.Key] = pair.Value;
			if (pair.Value == null) {
				target.Remove(pair.Key);
			} else {
				target[pair.Key] = pair.Value;
			}
		}
		return applied;
	}

	internal static bool MatchesExpected(Hashtable current, Hashtable expected) {
		if (expected == null) {
			return true;
		}
		foreach (KeyValuePair<object, object> pair in expected) {
			if (!Equals(current[pair.Key], pair.Value)) {
				return false;
			}
		}
		return true;
	}
}
