/*
 * Connects a Unity game to a JavaScript API in the browser page, or imitates it with canned JSON
 * replies when it is not running as a WebGL player. A persistent singleton MonoBehaviour owns one
 * Api object. Each public Api method wraps a JS method name, a reply handler and string parameters
 * in an ApiCall and hands it to call. In the page, call forwards the request through
 * Application.ExternalCall under a random id; in simulation it runs the handler at once with that
 * method's canned payload. Page replies come back through _onJSMessage as "id~|#|~payload" and are
 * routed to the stored handler by id; the handler's return value decides whether it is removed.
 * Readiness is a chain: an "apiReady" message makes markApiReady fetch info, then the current
 * user, cache both, and only then flush the queued onReady listeners, while calls made without
 * allowApiNotReady return ApiNotReady until that point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

#pragma warning disable 649
/// <summary>
/// Singleton MonoBehaviour that hosts the Api object and gives it a place to run coroutines, since
/// Api itself is a plain class.
/// </summary>
public class LeChuckAPI : MonoBehaviour {

	// Singleton
	private static LeChuckAPI instance;
	/// <summary>
	/// Created lazily on first access. AddComponent runs Awake on the new component, which sets
	/// instance and builds api before the getter returns. DontDestroyOnLoad keeps it across scene
	/// loads.
	/// </summary>
	public static LeChuckAPI Instance
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed component as null, so after
			// destruction a fresh GameObject is built here.
			if (instance == null) {
				var go = new GameObject (typeof(LeChuckAPI).Name);
				DontDestroyOnLoad (go);
				instance = go.AddComponent<LeChuckAPI> ();
			}
			return instance;
		}
	}

	public static LeChuckAPI getInstance() {
		return Instance;
	}

	/// <summary>
	/// Tears the singleton down at once and clears the static field, so the next Instance access
	/// builds a new GameObject and a new Api with fresh state.
	/// </summary>
	public static void destroyInstance() {
		if (instance) {
			DestroyImmediate (instance.gameObject);
			instance = null;
		}
	}

	// To be loaded after Awake
	public Api api;

	// Version of Unity js (don't modify!)
	public static string unityAPIversion = "0.0.5";
	/// <summary>
	/// Besides being the script source, its scheme-and-host part is embedded in the loader JS and
	/// used as the only prefix an override URL may start with.
	/// </summary>
	public static string unityAPILoaderUrl = "https://ssl.minijuegosgratis.com/lechuck/js/unity/loader.js";

	/// <summary>
	/// Copy of the Api's mode, read once in Awake only to decide whether readiness must be faked.
	/// </summary>
	private static bool simulationMode = false;

	/// <summary>
	/// The first component to wake becomes the singleton and builds its Api. The constructor is
	/// given false, but Api.init switches to simulation on any non-WebGL platform.
	/// </summary>
	protected virtual void Awake () {
		if (instance == null) {
			instance = GetComponent<LeChuckAPI> ();
			instance.api = new Api (instance, false);
			simulationMode = instance.api.isSimulationMode ();

			// In simulation no page will ever send "apiReady", so a coroutine sends it after one
			// second to drive the same readiness chain as the page does.
			if (simulationMode) {
				// The coroutine is started by its method name as a string, so renaming
				// initSimulationMode stops readiness from ever being reached in simulation.
				StartCoroutine ("initSimulationMode");
			}
		}
		else {
			// A duplicate removes only its own component; its GameObject is kept.
			DestroyImmediate (this);
		}
	}


	/// <summary>
	/// Called from JS when a message is sent to the API
	/// </summary>
	/// <param name="parameters">Parameters.</param>
	public void _onJSMessage(string parameters) {
		// Routes through the static instance, so the message reaches the singleton's Api whichever
		// component received it.
		instance.api._onJSMessage (parameters);
	}

	IEnumerator initSimulationMode() {
		// Realtime wait, so it still fires while Time.timeScale is 0.
		yield return new WaitForSecondsRealtime (1);
		_onJSMessage ("apiReady");
	}

	/// <summary>
	/// Used by Api to schedule simulated events. The realtime wait matters because the ad methods
	/// set Time.timeScale to 0 while an ad is shown.
	/// </summary>
	public IEnumerator  delayedExecution(Action action, float time) {
		yield return new WaitForSecondsRealtime (time);
		action();
	}

	public class LeChuckAPIException : ApplicationException {
		public LeChuckAPIException(string message) : base(message) {}
	}

	/// <summary>
	/// Acknowledged means only that the request was sent or simulated, not that it succeeded;
	/// results arrive through callbacks.
	/// </summary>
	public enum LeChuckAPIResponse {
		Acknowledged = 0,
		InvalidCall = 1,
		ApiNotReady = 2,
	}

	public class Api {

		/// <summary>
		/// Pending reply handlers keyed by the random id sent with each request; a handler stays
		/// until it returns true.
		/// </summary>
		private Dictionary<string, Func<string, bool>> callbackStack = new Dictionary<string, Func<string, bool>> ();
		/// <summary>
		/// onReady listeners queued before readiness, each under a random string key; they are
		/// invoked and cleared once in markApiReady.
		/// </summary>
		private Dictionary<string, Action<bool, Info, User>> callbackApiReadyStack = new Dictionary<string, Action<bool, Info, User>> ();
		/// <summary>
		/// Set only after both the info and the user replies have been handled.
		/// </summary>
		private bool apiReady = false;

		protected Info _apiInfo;
		protected User _currentUser;

		/// <summary>
		/// Gates both log and warning; while false nothing is printed, warnings included.
		/// </summary>
		public bool debug = false;
		/// <summary>
		/// Its messages go through log, so they appear only when debug is also true.
		/// </summary>
		public bool debugMethodCalls = false;
		/// <summary>
		/// Passed to _getCurrentUser during markApiReady; in simulation it picks the demo user
		/// payload (true) or the guest payload (false).
		/// </summary>
		public bool getDemoUserInSimulationMode = true;

		private bool simulationMode;
		/// <summary>
		/// Makes init a one-shot; a second call only warns.
		/// </summary>
		private bool initialized = false;

		protected LeChuckAPI instance;


		/// <summary>
		/// init runs inside the constructor, before any caller can set debug, so its own log and
		/// warning output is silent.
		/// </summary>
		public Api(	LeChuckAPI instance, bool simulationMode) {
			this.instance = instance;
			this.simulationMode = simulationMode;
			init ();
		}

		/// <summary>
		/// Throws until the getInfo handler has cached the reply during markApiReady; wait for
		/// onReady before reading it.
		/// </summary>
		public Info apiInfo {
			get { if (_apiInfo == null) {
					throw new LeChuckAPIException ("apiInfo not loaded yet, you should wait for the onReady event before getting this info");
				} else {
					return _apiInfo;
				}
			}
		}

		/// <summary>
		/// Throws until the getCurrentUser handler has cached the reply during markApiReady.
		/// </summary>
		public User currentUser {
			get {
				if (_currentUser == null) {
					throw new LeChuckAPIException ("currentUser not loaded yet, you should wait for the onReady event before getting this info");
				} else {
					return _currentUser;
				}
			}
		}

		public bool isReady() {
			return apiReady;
		}

		public bool isSimulationMode() {
			return simulationMode;
		}

		private void init() {

			if (debugMethodCalls) {
				log ("init() called...");
			}

			if (!initialized) {
				initialized = true;

				// Any non-WebGL platform, including the editor, forces simulation, so loadJSApi
				// then does nothing.
				if (Application.platform != RuntimePlatform.WebGLPlayer) {
					warning ("Not a WEBGL environment, API falling back to SIMULATION MODE");
					simulationMode = true;
				}

				loadJSApi ();
			} else {
				warning ("Already initialized!");
			}
		}

		/// <summary>
		/// Injects a script tag for the loader into the page. The page is then expected to send
		/// "apiReady" back through _onJSMessage.
		/// </summary>
		private void loadJSApi() {

			if (!simulationMode) {

				// Defensive check: simulation is already forced on non-WebGL platforms in init, so
				// this can be reached only if that mode is changed elsewhere.
				if (Application.platform != RuntimePlatform.WebGLPlayer) {
					throw new LeChuckAPIException ("LeChuck JS API can only be loaded on WEBGL Player");
				}

				log ("Loading LeChuckAPI Unity Javascript and wating for readiness...");

				string unityApiIntegrationJs =
					"var LeChuckUnityScript=document.createElement('script');" +
					"LeChuckUnityScript.src='" + unityAPILoaderUrl + "';" +
					"" +
					"var LeChuckRegex = new RegExp('[\\\\?&]' + 'mp_api_js_url' + '=([^&#]*)');" +
					"var LeChuckResults = LeChuckRegex.exec(location.search);" +
					"if (LeChuckResults != null) {" +
					"var LeChuckOverrideSrc=decodeURIComponent(LeChuckResults[1].replace(/\\+/g, ' ')).split('latest.js').join('unity/loader.js');" +
					// Only a script on the loader's own origin may replace it.
					"if (LeChuckOverrideSrc.indexOf('" + new Uri(unityAPILoaderUrl).GetLeftPart(UriPartial.Authority) + "/') == 0) LeChuckUnityScript.src=LeChuckOverrideSrc;" +
					"}" +
					"" +
					"if (typeof console!='undefined') console.log('Loading LeChuckAPI from:'+LeChuckUnityScript.src);" +
					"" +
					"LeChuckUnityScript.id='LeChuckUnityAPIjs';" +
					"LeChuckUnityScript.type='text/javascript';" +
					"document.body.appendChild(LeChuckUnityScript);";

				// Runs the assembled JavaScript in the page.
				Application.ExternalEval (unityApiIntegrationJs);

			}
		}

		/// <summary>
		/// Runs on the "apiReady" message. Its nested callbacks fetch info, then the user, and only
		/// then mark the API ready and notify listeners, so readiness needs both replies.
		/// </summary>
		private void markApiReady() {

			log ("markApiReady() called...");

			if (!apiReady) {

				if (simulationMode) {
					log ("markApiReady() will use SIMULATION MODE");
				} else {
					// Tells the page which version of this bridge is talking to it.
					Application.ExternalCall ("LeChuckAPI.unity.setUnityApiVersion", unityAPIversion);
				}

				log ("markApiReady() retrieving api info...");

				// Both requests pass allowApiNotReady to call, since apiReady is still false at
				// this point; without it they would be dropped as ApiNotReady.
				_getInfo (delegate (Info info) {

					log ("markApiReady() api info received! Requesting user info...");

					_getCurrentUser (delegate (User user) {

						// Set before the listeners run so they can make calls at once. An onReady
						// registered from inside a listener is invoked directly instead of being
						// added to the dictionary being enumerated.
						apiReady = true;

						log("markApiReady() user info received! Dispatching onReady callbacks...");

						int i = 0;

						foreach (KeyValuePair<string, Action<bool, Info, User>> entry in callbackApiReadyStack) {
							i ++;
							log("markApiReady() notifying callback #" + i + "...");
							entry.Value (simulationMode, info, user);
						}

						// Each queued listener fires once; later onReady calls are served
						// immediately.
						callbackApiReadyStack.Clear ();

						log("markApiReady() completed. Everything OK!");
						

					}, getDemoUserInSimulationMode);

				});

			} else {
				// Repeated "apiReady" messages are ignored once ready.
				log ("markApiReady() completed. Already READY!");
			}
		}

		/// <summary>
		/// Called from JS when a message is sent to the API
		/// </summary>
		/// <param name="parameters">Parameters.</param>
		public void _onJSMessage(string parameters) {

			// The only message without a separator; it starts the readiness chain instead of
			// answering a pending request.
			if (parameters == "apiReady") {
				// Method called from JS when api is ready to execute initial js methods
				markApiReady();
				return;
			}

			// Common message format: message id, custom data(json string)
			string[] paramsArray = parameters.Split(new string[]{"~|#|~"}, StringSplitOptions.None);
			// Expected form is key, separator, payload; for example, "0.52~|#|~{\"width\":800}"
			// gives key "0.52" and the JSON payload. Only the first two pieces are used, so
			// anything after a second separator is dropped. A message with no separator is
			// rejected with a warning.
			if (paramsArray.Length >= 2) {
				
				// Despite the name, this is the random id that call registered in callbackStack,
				// not a JS method name.
				string method = paramsArray [0];
				string payload = paramsArray [1];

				Func<string, bool> callback;
				bool found = callbackStack.TryGetValue (method, out callback);

				// Invoke callback if exists (required)
				if (found) {
					log ("_onJSMessage callback " + method + ": " + payload + " will be called");
					// Handlers for single replies return true and are removed. Event handlers such
					// as onUserDisconnect return false to keep receiving, and vrShowAd returns
					// false until close.
					bool dispose = callback.Invoke (payload);

					// User auto dispose callback if necessary (custom needs)
					if (dispose) {
						log ("_onJSMessage: dispose callback " + method);
						callbackStack.Remove(method);
					}
				} else {
					log ("_onJSMessage callback " + method + ": " + payload + " no callback found to be called");
				}
			}
			else {
				warning("_onJSMessage. ERROR: Invalid parameters received: " + parameters);
			}
			
		}

		/// <summary>
		/// Prefixes every message so the bridge's lines can be told apart in the Unity console.
		/// </summary>
		private void log(string msg) {
			if (debug) {
				Debug.Log ("LeChuckUnityAPI: " + msg);
			}
		}

		/// <summary>
		/// Same as log but at warning level; also silent while debug is false.
		/// </summary>
		private void warning(string msg) {
			if (debug) {
				Debug.LogWarning ("LeChuckUnityAPI: " + msg);
			}
		}

		/// <summary>
		/// Single dispatch point for all requests. Without readiness, or the allowApiNotReady
		/// override, it does nothing and returns ApiNotReady. In the page it sends the request to
		/// LeChuckAPI.unity.&lt;method&gt;. In simulation it feeds simulationResponsePayload to the
		/// handler synchronously.
		/// </summary>
		private LeChuckAPIResponse call(ApiCall apiCall, string simulationResponsePayload = "", bool allowApiNotReady = false) {

			if (debugMethodCalls) {
				log ("call(" + apiCall.method + ") called");
			}

			// Readiness is checked each time call runs, including calls scheduled by
			// delayedExecution, so a simulated event that fires before readiness is dropped.
			if (apiReady || allowApiNotReady) {

				// A request with no handler is sent fire-and-forget, with each parameter as its
				// own JS argument. A request with a handler sends a fresh id first and then the
				// whole parameter array as one argument; the page must echo that id back in its
				// reply.
				if (!simulationMode) {

					// No used registered in callbackStack auto release
					if (apiCall.callback == null) {

						// Call js api directly as log doesn't support callbacks
						Application.ExternalCall ("LeChuckAPI.unity."+ apiCall.method, (object[]) apiCall.parameters);
					} else {

						// As the party goes, generate a random identifier to match the response from JS side to this call
						string id = UnityEngine.Random.value.ToString();
						if (debugMethodCalls) {
							log ("call(" + apiCall.method + ") registering callback " + id + "...");
						}
						// Dictionary.Add throws if a request with the same id is still pending.
						callbackStack.Add (id, apiCall.callback);

						// Call JS API
						Application.ExternalCall ("LeChuckAPI.unity."+ apiCall.method, id, apiCall.parameters);
					}

					if (debugMethodCalls) {
						log ("call(" + apiCall.method + ") Acknowledged!");
					}

					// Returned as soon as the request is handed to the page; the reply arrives
					// later through _onJSMessage.
					return LeChuckAPIResponse.Acknowledged;

				} else {
					// We're in simulation LOCAL mode, returning simulation data
					if (debugMethodCalls) {
						log ("call(" + apiCall.method + ") Simulation response: " + simulationResponsePayload);
					}

					// The handler runs before call returns. Its dispose flag is ignored here
					// because nothing was registered in callbackStack.
					if (apiCall.callback != null) {
						apiCall.callback (simulationResponsePayload);
					}

					return LeChuckAPIResponse.Acknowledged;
				}

			} else {
				if (debugMethodCalls) {
					log ("call(" + apiCall.method + ") ERROR, API NOT READY! API call ignored");
				}

				// Nothing is sent and no callback will ever run for this request.
				return LeChuckAPIResponse.ApiNotReady;
			}
		}

		// API onReady listener. Called when API is ready to be used and user has been authenticated on system
		public void onReady(Action<bool, Info, User> callback) {

			// Before readiness the listener is queued for markApiReady; after it, the listener
			// runs at once with the cached info and user.
			if (!apiReady) {
				log ("OnReady listener added");
				// Keys are random strings, used only to make the listener an entry in the
				// dictionary.
				callbackApiReadyStack.Add (UnityEngine.Random.value.ToString (), callback);
			} else {
				callback (simulationMode, apiInfo, currentUser);
			}
		}

		// Event pass to API like javascript behaviour using Action
		public LeChuckAPIResponse onUserDisconnect(Action callback, float autoTriggerInSimulationModeSeconds = 0) {

			// The handler ignores the payload and returns false, so it stays registered and fires
			// on every disconnect event from the page.
			ApiCall apiCall = new ApiCall ("onUserDisconnect", 
				(string payload) => 
				{
					callback ();
					return false;
				}
			);

			// In simulation the listener is never registered anywhere. A positive delay schedules
			// exactly one fake event, and 0 schedules none; either way Acknowledged is returned
			// even before readiness.
			if (isSimulationMode ()) {
				if (autoTriggerInSimulationModeSeconds > 0) {
					// The fake event goes through call, which runs the handler directly; it is
					// dropped if the API is not yet ready when the delay ends.
					instance.StartCoroutine(instance.delayedExecution ( () => call(apiCall, "null"), autoTriggerInSimulationModeSeconds));
				}

				return LeChuckAPIResponse.Acknowledged;
			}

			// Call API method
			return call (apiCall, "null");
		}

		// Event pass to API like javascript behaviour using Action
		public LeChuckAPIResponse onPlayerResize(Action callback, float autoTriggerInSimulationModeSeconds = 0) {

			// Same pattern as onUserDisconnect: a handler that persists for repeated resize
			// events, plus one optional fake event in simulation.
			ApiCall apiCall = new ApiCall ("onPlayerResize", 
				(string payload) => 
				{

					callback ();

					return false;
				}
			);

			if (isSimulationMode ()) {

				if (autoTriggerInSimulationModeSeconds > 0) {
					instance.StartCoroutine(instance.delayedExecution ( () => call(apiCall, "null"), autoTriggerInSimulationModeSeconds));
				}

				return LeChuckAPIResponse.Acknowledged;
			}

			// Call API method
			return call (apiCall, "null");
		}

		/// <summary>
		/// Requested during markApiReady. The handler parses the reply, adds this bridge's version,
		/// caches it for apiInfo, and returns true because a single reply is expected.
		/// </summary>
		protected LeChuckAPIResponse _getInfo(Action<Info> callback) {

			//JS Format: <param name="callback" type="function(Mixed info)" />

			ApiCall apiCall = new ApiCall ("getInfo", 
				(string payload) => 
				{
					// JsonUtility fills only matching public fields; keys in the reply that Info
					// lacks, such as lang, are ignored.
					Info info = JsonUtility.FromJson<Info> (payload);

					// Fill in unity api version data in addition of php integration
					info.unityApiVersion = unityAPIversion;

					// Cache
					_apiInfo = info;

					// Runs after caching, so the markApiReady continuation can rely on apiInfo
					// being set.
					callback (info);

					return true;
				}
			);

			// Call API method
			return call (apiCall, "{\"apiId\":0,\"apiVersion\":\"0.0.8\",\"site\":\"http://www.minijuegos.com/\",\"locale\":\"en_US\",\"lang\":\"en\",\"isMobile\":false,\"isInternal\":false,\"isExternal\":true}", true);
		}

		/// <summary>
		/// The currentUser property already throws while no user is cached, so the exception here
		/// is raised by that property.
		/// </summary>
		public User getCurrentUser() {

			if (currentUser == null) {
				throw new LeChuckAPIException ("currentUser not loaded yet, you should wait for the onReady event before getting this info");
			}else {
				return currentUser;
			}
		}

		// Get current user info (returned after initializing at page load)
		// This method was executed and the result returned by info attribute is also returned at pageReady callback
		protected LeChuckAPIResponse _getCurrentUser(Action<User> callback, bool useSimulationSuccessResponse = true) {

			//JS Format: <param name="callback" type="function(Mixed info)" />

			ApiCall apiCall = new ApiCall ("getCurrentUser", 
				(string payload) => 
				{
					// Cached before the callback so that currentUser is set when markApiReady
					// marks the API ready.
					User user = JsonUtility.FromJson<User> (payload);

					// Cache
					_currentUser = user;
					
					callback (user);

					return true;
				}
			);

			// Call API method
			if (useSimulationSuccessResponse) {
				// Simulated logged-in demo user; allowApiNotReady is true because this runs during
				// markApiReady.
				return call (apiCall, "{\"success\":true,\"errorType\":null,\"errorMessage\":null,\"id\":\"2\",\"uid\":\"demo_user\",\"level\":35,\"avatar\":\"https://www.minijuegosgratis.com/users/avatars/2/2/96x96.jpg\",\"avatarBig\":\"https://www.minijuegosgratis.com/users/avatars/2/2/256x256.jpg\",\"avatarMini\":\"https://www.minijuegosgratis.com/users/avatars/2/2/32x32.jpg\",\"avatarBody\":\"https://www.minijuegosgratis.com/users/avatars/2/2/160x220.png\",\"avatarAlpha\":\"https://www.minijuegosgratis.com/users/avatars/2/2/96x96.png\",\"profile\":\"http://www.minijuegos.com/perfil/demo_user\",\"isGuest\":false,\"token\":\"USER_TOKEN_PLACEHOLDER\"}", true);
			} else {
				// Simulated guest with null id, uid and token.
				return call (apiCall, "{\"success\":true,\"errorType\":null,\"errorMessage\":null,\"id\":null,\"uid\":null,\"level\":0,\"avatar\":\"https://www.minijuegosgratis.com/users/avatars/default_boy/head_96x96.jpg\",\"avatarBig\":\"https://www.minijuegosgratis.com/users/avatars/default_boy/head_256x256.jpg\",\"avatarMini\":\"https://www.minijuegosgratis.com/users/avatars/default_boy/head_32x32.jpg\",\"avatarBody\":\"https://www.minijuegosgratis.com/users/avatars/default_boy/body_160x220.png\",\"avatarAlpha\":\"https://www.minijuegosgratis.com/users/avatars/default_boy/head_96x96.png\",\"profile\":null,\"isGuest\":true,\"token\":null}", true);
			}

		}

		// Get current user's friends
		public LeChuckAPIResponse getCurrentUserFriends(Action<UserFriends> callback, int limit = 20, int fromTimestamp = 0, bool useSimulationSuccessResponse = true) {

			//JS Format: <param name="callback" type="function(Mixed info)" />

			ApiCall apiCall = new ApiCall ("getCurrentUserFriends", 
				(string payload) => 
				{

					// Stays null if parsing throws, and the callback then receives null.
					UserFriends result = null;
					try {
						result = JsonUtility.FromJson<UserFriends> (payload);

						//fix unallowed null values -> set default empty arrays
						if (result.friends == null) {
							// Gives callers an empty array to iterate when the reply has
							// "friends":null, which the simulated failure payload sends.
							result.friends = new UserFriend[0];
						}

					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}



					callback (result);
					
					return true;
				}, 	
				new string[2] {limit.ToString(), fromTimestamp.ToString()}
			);

			// Call API method
			if (useSimulationSuccessResponse) {
				// The JS side receives limit and fromTimestamp as decimal strings, in that order.
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"friends\":[{\"id\":\"1010957\",\"uid\":\"friend_one\",\"avatar\":\"https://www.minijuegosgratis.com/users/avatars/957/1010957/96x96.jpg\",\"avatarBig\":\"https://www.minijuegosgratis.com/users/avatars/957/1010957/256x256.jpg\",\"avatarMini\":\"https://www.minijuegosgratis.com/users/avatars/957/1010957/32x32.jpg\",\"avatarBody\":\"https://www.minijuegosgratis.com/users/avatars/957/1010957/160x220.png\",\"avatarAlpha\":\"https://www.minijuegosgratis.com/users/avatars/957/1010957/96x96.png\",\"isInstalled\":false,\"profile\":\"http://www.minijuegos.com/perfil/friend_one\",\"timestamp\":1482223565844,\"level\":34},{\"id\":\"2814272\",\"uid\":\"friend_two\",\"avatar\":\"https://www.minijuegosgratis.com/users/avatars/4272/2814272/96x96.jpg\",\"avatarBig\":\"https://www.minijuegosgratis.com/users/avatars/4272/2814272/256x256.jpg\",\"avatarMini\":\"https://www.minijuegosgratis.com/users/avatars/4272/2814272/32x32.jpg\",\"avatarBody\":\"https://www.minijuegosgratis.com/users/avatars/4272/2814272/160x220.png\",\"avatarAlpha\":\"https://www.minijuegosgratis.com/users/avatars/4272/2814272/96x96.png\",\"isInstalled\":true,\"profile\":\"http://www.minijuegos.com/perfil/friend_two\",\"timestamp\":1481945436494,\"level\":41}]}");
			} else {
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"friends\":null}");
			}
		}

		// Get any user data
		public LeChuckAPIResponse getUser(Action<User> callback, int userId, bool useSimulationSuccessResponse = true) {

			//JS Format: <param name="callback" type="function(Mixed info)" />

			ApiCall apiCall = new ApiCall ("getUser", 
				(string payload) => 
				{
					// There is no try/catch here, so a payload that fails to parse throws out of
					// the handler and into _onJSMessage or call.
					User user = JsonUtility.FromJson<User> (payload);
					callback (user);
					
					return true;
				},
				new string[1] {""+userId}
			);

			// Call API method
			if (useSimulationSuccessResponse) {
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"id\":199,\"uid\":\"other_user\",\"level\":33,\"avatar\":\"https://www.minijuegosgratis.com/users/avatars/199/199/96x96.jpg\",\"avatarBig\":\"https://www.minijuegosgratis.com/users/avatars/199/199/256x256.jpg\",\"avatarMini\":\"https://www.minijuegosgratis.com/users/avatars/199/199/32x32.jpg\",\"avatarBody\":\"https://www.minijuegosgratis.com/users/avatars/199/199/160x220.png\",\"avatarAlpha\":\"https://www.minijuegosgratis.com/users/avatars/199/199/96x96.png\",\"profile\":\"http://www.minijuegos.com/perfil/other_user\",\"isGuest\":true}");
			} else {
				// Simulated not-found reply with success false and null fields.
				return call (apiCall, "{\"success\":false,\"errorType\":\"NOT_FOUND\",\"errorMessage\":\"Sorry, the page you requested was not found. Exception: User 599 not found\",\"id\":null,\"uid\":null,\"level\":null,\"avatar\":null,\"avatarBig\":null,\"avatarMini\":null,\"avatarBody\":null,\"avatarAlpha\":null,\"profile\":null,\"isGuest\":true}");
			}

		}

		// Put game user stat value
		public LeChuckAPIResponse putStat(Action<StatPut> callback, string statUid, int value, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(Mixed info)" />
			
			ApiCall apiCall = new ApiCall ("putStat", 
				(string payload) => 
				{
					// Stays null if parsing throws.
					StatPut result = null;
					try {
						result = JsonUtility.FromJson<StatPut> (payload);
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}

					// callback may be null: putStatLowPriority passes null and only fires the
					// request.
					if (callback != null) {
						callback (result);
					}
					
					return true;
				}, 	
				new string[2] {statUid, value.ToString()}
			);
			
			// Call API method
			if (useSimulationSuccessResponse) {
				// The simulated reply echoes statUid and value, so callers see their own input
				// come back.
				return call (apiCall, "{\"success\":true,\"uid\":\"" + statUid + "\",\"stat\":{\"id\":\"14\",\"uid\":\"" + statUid + "\",\"type\":\"REPLACE\",\"description\":\"ASDFASDFASDF\"},\"value\":" + value + ",\"errorType\":\"\",\"errorMessage\":\"\"}");
			} else {
				return call (apiCall, "{\"success\":false,\"uid\":\"" + statUid + "\",\"stat\":false,\"value\":false,\"timestamp\":false,\"errorType\":\"NOT_FOUND\",\"errorMessage\":\"Sorry, the page you requested was not found. Exception: Stat '" + statUid + "' not found for game '4'\"}");
			}
		}

		/// <summary>
		/// Time each stat was last sent by putStatLowPriority; held only in memory, so it resets
		/// when the Api is rebuilt.
		/// </summary>
		Dictionary<string, DateTime> lowPriorityStatPuts = new Dictionary<string, System.DateTime>();
		// Stats are useful for recording game progress like levels unlocked. They can also be used for leaderboard scores.
		public LeChuckAPIResponse putStatLowPriority(string statUid, int value, double minSeconds = 20, bool useSimulationSuccessResponse = true) {
			
			DateTime loadedValue;
			// Cutoff time: a stat last sent after this moment is skipped. With minSeconds 20, a
			// stat sent at t=0 is skipped at t=15 (cutoff t=-5 is earlier than t=0) and sent again
			// at t=25 (cutoff t=5 is later than t=0). A stat never sent keeps the default
			// DateTime, zero ticks, so its first put always passes.
			DateTime dateValue = System.DateTime.Now.AddSeconds (-minSeconds);

			// Try to load latest value (only in memory, not persistence)
			lowPriorityStatPuts.TryGetValue(statUid, out loadedValue);

			// Ignore as time not elapsed yet
			if (loadedValue.Ticks > dateValue.Ticks) {
				// A skipped put still reports Acknowledged, so callers cannot tell it was dropped.
				log ("Automatically ignored stat put: " + statUid + ". Min seconds not elapsed yet (" + minSeconds + " seconds)");
				return LeChuckAPIResponse.Acknowledged;
			}

			// Recorded before sending, so the throttle window starts even if call then returns
			// ApiNotReady.
			lowPriorityStatPuts [statUid] = System.DateTime.Now;

			return putStat (null, statUid, value, useSimulationSuccessResponse);
		}

		// Get game user stat value
		public LeChuckAPIResponse getStat(Action<StatGet> callback, string statUid, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(Mixed info)" />
			
			ApiCall apiCall = new ApiCall ("getStat", 
				(string payload) => 
				{
					// Stays null if parsing throws; unlike putStat, callback is invoked without a
					// null check.
					StatGet result = null;
					try {
						result = JsonUtility.FromJson<StatGet> (payload);
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}, 	
				new string[1] {statUid}
			);
			
			// Call API method
			if (useSimulationSuccessResponse) {
				return call (apiCall, "{\"success\":true,\"uid\":\"" + statUid + "\",\"stat\":{\"id\":\"14\",\"uid\":\"" + statUid + "\",\"type\":\"REPLACE\",\"description\":\"ASDFASDFASDF\"},\"value\":10,\"timestamp\":1500892229833,\"errorType\":\"\",\"errorMessage\":\"\"}");
			} else {
				return call (apiCall, "{\"success\":false,\"uid\":\"" + statUid + "\",\"stat\":false,\"value\":false,\"timestamp\":false,\"errorType\":\"NOT_FOUND\",\"errorMessage\":\"Sorry, the page you requested was not found. Exception: Stat '" + statUid + "' not found for game '4'\"}");
			}
			
		}

		// Show login popup
		public LeChuckAPIResponse login() {

			// Refuses with InvalidCall only when a non-guest user is already cached. Before
			// readiness the request goes to call, which returns ApiNotReady.
			if (apiReady && currentUser != null && !currentUser.isGuest) {
				// User already logged. Must logout first
				return LeChuckAPIResponse.InvalidCall;
			}

			//JS Format: (no params)
			ApiCall apiCall = new ApiCall ("login", null);

			// Call API method
			return call (apiCall, string.Empty); 	
		}

		// Show register popup
		public LeChuckAPIResponse register() {

			// Same guard as login: a logged-in user gets InvalidCall instead of the register
			// popup.
			if (apiReady && currentUser != null && !currentUser.isGuest) {
				// User already logged. Must logout first
				return LeChuckAPIResponse.InvalidCall;
			}

			//JS Format: (no params)
			ApiCall apiCall = new ApiCall ("register", null);

			// Call API method
			return call (apiCall, string.Empty); 	
		}

		// Gets the canvas width/height
		public LeChuckAPIResponse getSize (Action<Size> callback) {

			//JS Format: <param name="callback" type="function(data)" />

			ApiCall apiCall = new ApiCall ("getSize", 
				(string payload) => 
				{
					// Stays null if parsing throws. In simulation the payload is built from
					// Screen.width and Screen.height, so it reports the player's real size.
					Size result = null;
					try {
						result = JsonUtility.FromJson<Size> (payload);
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}
			);
			
			// Call API method, screen size in simulation mode
			return call (apiCall, "{\"width\":"+ Screen.width +",\"height\":"+ Screen.height +"}");
		}

		// Show comments popup
		public LeChuckAPIResponse showComments() {

			//JS Format: (no params)
			ApiCall apiCall = new ApiCall ("showComments", null);

			// Call API method
			return call (apiCall, string.Empty); 	
		}

		// Show controls popup
		public LeChuckAPIResponse showControls() {

			//JS Format: (no params)
			ApiCall apiCall = new ApiCall ("showControls", null);

			// Call API method
			return call (apiCall, string.Empty); 	
		}

		// Show description popup
		public LeChuckAPIResponse showDescription() {

			//JS Format: (no params)
			ApiCall apiCall = new ApiCall ("showDescription", null);

			// Call API method
			return call (apiCall, string.Empty); 	
		}

		// Show achievements popup
		public LeChuckAPIResponse showAchievements() {

			//JS Format: (no params)
			ApiCall apiCall = new ApiCall ("showAchievements", null);

			// Call API method
			return call (apiCall, string.Empty); 	
		}

		// Show share popup
		public LeChuckAPIResponse share(Action<Share> callback, int[] userIds = null, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(data)" />
			
			ApiCall apiCall = new ApiCall ("share", 
				(string payload) => 
				{
					// Stays null if parsing throws; callback may be null.
					Share result = null;
					try {
						result = JsonUtility.FromJson<Share> (payload);
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					if (callback != null) {
						callback (result);
					}
					
					// The single JS parameter is the ids joined with commas; for example {5,199}
					// becomes "5,199", and null or empty becomes "".
					return true;
				}, 	
				new string[1] { string.Join(",", Array.ConvertAll(userIds ?? new int[0], item => item.ToString()))}
			);
			
			// Call API method
			if (useSimulationSuccessResponse) {
				// The simulated reply is fixed and ignores the userIds passed in.
				return call (apiCall, "{\"success\":true,\"users\":[5,199]}");
			} else {
				return call (apiCall, "{\"success\":false,\"users\":[]}");
			}
		}

		// Show challenge popup
		public LeChuckAPIResponse challenge(Action<Challenge> callback, int[] userIds = null, bool allowAdd = true, bool allowMultiUser = true, string customParametersJsonObjectAsString = "{\"customParameters\":false}", bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(data)" />
			
			ApiCall apiCall = new ApiCall ("challenge", 
				(string payload) => 
				{
					// Stays null if parsing throws.
					Challenge result = null;
					try {
						result = JsonUtility.FromJson<Challenge> (payload);

						// The reply's customParameters is replaced by the string sent, so the
						// callback always sees the caller's own JSON text.
						result.customParameters = customParametersJsonObjectAsString;

					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					// JS parameter order is ids, allowMultiUser flag, allowAdd flag, custom JSON;
					// the two flags are in the reverse of the signature order and are sent as "1"
					// or "0".
					return true;
				}, 	
				new string[4] { string.Join(",", Array.ConvertAll(userIds ?? new int[0], item => item.ToString())), allowMultiUser ? "1" : "0", allowAdd ? "1" : "0", customParametersJsonObjectAsString}
			);
			
			// Call API method
			if (useSimulationSuccessResponse) {
				return call (apiCall, "{\"success\":true,\"users\":[5,199]}");
			} else {
				return call (apiCall, "{\"success\":false,\"users\":[]}");
			}
		}

		////////////////////////// VIDEO REWARDS ////////////////////////// 
		
		public class VrHasCampaigns {
			/// <summary>
			/// Only field read from the vrHasCampaigns reply.
			/// </summary>
			public bool hasCampaigns;
		}
		
		/// <summary>
		/// Turns the reply into a choice between two callbacks: callbackOk when campaigns exist,
		/// callbackKo otherwise.
		/// </summary>
		public LeChuckAPIResponse videoRewardHasCampaigns(string vrAppKey, Action callbackOk, Action callbackKo, bool useSimulationSuccessResponse = true) {
			
			ApiCall apiCall = new ApiCall ("vrHasCampaigns", 
				(string payload) => 
				{
					VrHasCampaigns result = null;
					try {
						result = JsonUtility.FromJson<VrHasCampaigns> (payload);
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					if (result.hasCampaigns) {
						callbackOk();
					} else {
						callbackKo();
					}
						
					return true;
				}, 	
				new string[1] { vrAppKey }
			);
			
			// Call API method
			if (isSimulationMode ()) {
				// The flag only selects which canned answer simulation returns.
				if (useSimulationSuccessResponse) {
					return call (apiCall, "{\"hasCampaigns\":true}");	
				} else {
					return call (apiCall, "{\"hasCampaigns\":false}");
				}
			} else {
				// Outside simulation this payload is not used by call; the real answer comes from
				// the page.
				return call (apiCall, "{\"hasCampaigns\":false}");
			}
		}
		
		/// <summary>
		/// Callback: ad open, close and complete. Return true to avoid further calls to this method
		/// </summary>
		public LeChuckAPIResponse videoRewardShowAd(Action callbackOnOpen, Action callbackOnClose, Action callbackOnComplete, bool autoPause = true, bool useSimulationSuccessResponse = true) {
			// Non-forced variant: forceAd false, empty tag URL, and default campaign options,
			// which become "{}".
			return videoRewardShowAdForced(callbackOnOpen, callbackOnClose, callbackOnComplete, false, string.Empty, null, autoPause, useSimulationSuccessResponse);
		}

		/// <summary>
		/// Callback: ad open, close and complete. Return true to avoid further calls to this method
		/// </summary>
		public LeChuckAPIResponse videoRewardShowAdForced(Action callbackOnOpen, Action callbackOnClose, Action callbackOnComplete, bool forceAd = true, string forceAdTagUrl = "", string forceAdCampaignOptions = null, bool autoPause = true, bool useSimulationSuccessResponse = true) {

			// Null or empty options are replaced by "{}" so the JS side always receives a JSON
			// object.
			if (forceAdCampaignOptions == null || forceAdCampaignOptions.Length == 0) {
				forceAdCampaignOptions = "{}";
			}
			
			// Captured by the handler closure and shared by all events of this one ad: set on open
			// and restored on close.
			float savedTimeScale = 0;

			// If the game is already paused, no pause or restore happens; otherwise close would
			// restore a saved scale of 0.
			if (Time.timeScale == 0) {
				autoPause = false; // Avoid possible issues...
			}
			
			ApiCall apiCall = new ApiCall ("vrShowAd", 
				(string payload) => 
				{
					bool dispose = false;

					// Open saves Time.timeScale and freezes the game; close restores the saved
					// value.
					if (autoPause) {
						if (payload == "open") {
							savedTimeScale = Time.timeScale;
							Time.timeScale = 0;
						}
						// Only with autoPause does close dispose the handler; without it the
						// handler stays registered after the ad ends.
						if (payload == "close") {
							Time.timeScale = savedTimeScale;

							// Auto dispose events
							dispose = true;
						}
					}

					// Every event, paused or not, also reaches the matching user callback; unknown
					// payloads only produce a warning.
					switch (payload) {
					case "open":
						callbackOnOpen();
						break;
					case "close":
						callbackOnClose();
						break;
					case "complete":
						callbackOnComplete();
						break;
					default:
						warning("Invalid payload received: " + payload);
						break;
					}

					// False keeps the handler registered for the events that follow open.
					return dispose;

				}, 	
				new string[3] {forceAdTagUrl, forceAd ? "true" : "false", forceAdCampaignOptions}
			);
			
			// Call API method
			if (isSimulationMode ()) {
				// Simulated success: open fires synchronously now, complete 0.5 s later and close
				// 1.0 s later. The realtime waits in delayedExecution let them fire while the game
				// is paused.
				if (useSimulationSuccessResponse) {
					instance.StartCoroutine(instance.delayedExecution ( () => call(apiCall, "complete"), 0.5f));
					instance.StartCoroutine(instance.delayedExecution ( () => call(apiCall, "close"), 1.0f));
					return call (apiCall, "open");
				} else {
					// Simulated failure: open, then close after 0.5 s with no complete, so no
					// reward callback runs.
					instance.StartCoroutine(instance.delayedExecution ( () => call(apiCall, "close"), 0.5f));
					return call (apiCall, "open");
				}

			} else {
				// The JS side receives tag URL, "true" or "false" for forceAd, and the options
				// JSON, in that order.
				return call (apiCall, "open");
			}
		}
		

		////////////////////////// PROGRAMMATIC ADS ////////////////////////// 
		
		public class InterlevelAd {
			/// <summary>
			/// Event name in each ad reply: start, endOk or endKo.
			/// </summary>
			public string adEvent;
		}
		
		// Show a 300x250 ad to display between levels to improve game monetization
		public LeChuckAPIResponse showInterlevelAd( Action<InterlevelAd> callback, string tagUrl = "", bool autoPause = true, bool useSimulationSuccessResponse = true) {
			
			// Initial value only; replaced by the current scale when the start event arrives.
			float savedTimeScale = Time.timeScale;

			// If already paused, no pause or restore is done, so an end event cannot restore a
			// scale of 0.
			if (Time.timeScale == 0) {
				autoPause = false; // Avoid possible issues...
			}

			// Continue with call
			ApiCall apiCall = new ApiCall ("showInterlevelAd", 
				(string payload) => 
				{
					
					InterlevelAd result = null;
					bool dispose = false;
					try {
						result = JsonUtility.FromJson<InterlevelAd> (payload);
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}

					// start freezes the game; endOk or endKo restores it and disposes the handler.
					// Without autoPause the handler is never disposed.
					if (autoPause) {
						if (result .adEvent == "start") {
							savedTimeScale = Time.timeScale;
							Time.timeScale = 0;
						}
						if (result.adEvent == "endOk" || result.adEvent == "endKo") {
							Time.timeScale = savedTimeScale;
							dispose = true;
						}
					}
					
					// The callback is told about every event, including start.
					callback (result);

					return dispose;
				}, 
				new string[1] {tagUrl}
			);
			
			// Call API method
			if (useSimulationSuccessResponse) {

				// Simulation: start now, then endOk after a realtime half second.
				if (isSimulationMode ()) {
					// Simulate OK after half a second
					instance.StartCoroutine(instance.delayedExecution ( () => call(apiCall, "{\"adEvent\":\"endOk\"}"), 0.5f));
					return call (apiCall, "{\"adEvent\":\"start\"}");

				} else {
					// Outside simulation this payload is not used; real events come from the page.
					return call (apiCall, "{\"adEvent\":\"endOk\"}");
				}

			} else {
				// In simulation this delivers only endKo, with no start before it.
				return call (apiCall, "{\"adEvent\":\"endKo\"}");
			}

		}
		
		/// <summary>
		/// Reply to itemDetail; item is filled in by the handler even when the reply has none.
		/// </summary>
		public class ItemDetail {
			public bool success;
			public string errorType;
			public string errorMessage;
			public Item item;
		}
		
		/// <summary>
		/// Reply to itemStock: the stock count with its timestamp and the item.
		/// </summary>
		public class ItemStock {
			public bool success;
			public string errorType;
			public string errorMessage;
			public long timestamp;
			public int stock;
			public Item item;
		}
		
		/// <summary>
		/// Reply to itemList; items is never null after the handler runs on a parsed reply.
		/// </summary>
		public class ItemList {
			public bool success;
			public string errorType;
			public string errorMessage;
			public Item[] items;
		}
		
		/// <summary>
		/// Reply to itemInventory; each entry pairs an item with its stock.
		/// </summary>
		public class ItemInventory {
			public bool success;
			public string errorType;
			public string errorMessage;
			public ItemWithStock[] items;
		}
		
		/// <summary>
		/// Serializable so JsonUtility fills it when it is nested inside the reply classes.
		/// </summary>
		[Serializable]
		public class Item {
			public int id;
			public string uid;
			public string name;
			public bool is_enabled;
			public bool is_buyable;
			public bool is_usable;
			public int price_minicoins; // May be zero and be buyable in the case it's in the inventory
			public int max_stock;
		}
		
		
		/// <summary>
		/// Inventory entry: stock count and timestamp for one item.
		/// </summary>
		[Serializable]
		public class ItemWithStock {
			public long timestamp;
			public int stock;
			public Item item;
		}
		
		
		/// <summary>
		/// Reply shared by itemBuy and itemBuyDynamic.
		/// </summary>
		public class ItemPurchaseList {
			public bool success;
			public string errorType;
			public string errorMessage;
			public ItemPurchase[] items;
		}
		
		/// <summary>
		/// One purchased line; the dynamic purchase path fills dynamic_payload.
		/// </summary>
		[Serializable]
		public class ItemPurchase {
			public string uid;
			public int qty;
			public int stock;
			public string dynamic_payload;
			public bool is_dynamic;
			public int total_minicoins; //PAYS THIS AMOUNT 
		}
		
		/// <summary>
		/// Reply to itemConsume; qty is copied from the request when success is true.
		/// </summary>
		public class ItemConsume {
			public bool success;
			public string errorType;
			public string errorMessage;
			public int qty;
			public string uid;
			public string new_stock;
		}

		/// <summary>
		/// Retrieve the detail information of the passed item
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="itemUid">Item UID.</param>
		/// <param name="useSimulationSuccessResponse">If set to <c>true</c> use simulation success response.</param>
		public LeChuckAPIResponse itemDetail(Action<ItemDetail> callback, string itemUid, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(result)" />
			
			ApiCall apiCall = new ApiCall ("itemDetail", 
				(string payload) => 
				{
					
					// Stays null if parsing throws.
					ItemDetail result = null;
					try {
						result = JsonUtility.FromJson<ItemDetail> (payload);
						// A failure reply has no item, so one is created and stamped with the
						// requested uid; callers can always read result.item.uid. For example, the
						// simulated not-found reply gives an empty Item whose uid is itemUid.
						if (result.item == null) {
							result.item = new Item();
						}
						result.item.uid = itemUid;
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}, 
				new string[1] {itemUid}
			);		
			
			// Call API method
			if (useSimulationSuccessResponse) {
				// The simulated item echoes itemUid.
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"item\":{\"id\":\"818\",\"uid\":\"" + itemUid + "\",\"name\":\"test\",\"is_enabled\":\"1\",\"is_buyable\":\"0\",\"is_usable\":\"1\",\"price_minicoins\":\"1\",\"max_stock\":\"100\"}}");	
			} else {
				return call (apiCall, "{\"success\":false,\"errorType\":\"NOT_FOUND\",\"errorMessage\":\"Sorry, the page you requested was not found. Exception: Item '" + itemUid +"' not found or has been deleted\"}");
			}
		}
		
		public LeChuckAPIResponse itemList(Action<ItemList> callback, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(result)" />
			
			ApiCall apiCall = new ApiCall ("itemList", 
				(string payload) => 
				{
					
					ItemList result = null;
					try {
						result = JsonUtility.FromJson<ItemList> (payload);
						// Replaced by an empty array when missing, as in the failure reply.
						if (result.items == null) {
							result.items = new Item[0];
						}
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}
			);		
			
			// Call API method
			if (useSimulationSuccessResponse) {
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"items\":[{\"id\":\"818\",\"uid\":\"test\",\"name\":\"test\",\"is_enabled\":\"1\",\"is_buyable\":\"0\",\"is_usable\":\"1\",\"price_minicoins\":\"1\",\"max_stock\":\"100\"},{\"id\":\"13\",\"uid\":\"test2\",\"name\":\"test2\",\"is_enabled\":\"1\",\"is_buyable\":\"1\",\"is_usable\":\"0\",\"price_minicoins\":\"100\",\"max_stock\":\"1\"}]}");	
			} else {
				return call (apiCall, "{\"success\":false,\"errorType\":\"NOT_FOUND\",\"errorMessage\":\"Sorry, the page you requested was not found.\"}");
			}
		}
		
		/// <summary>
		/// Retrieve the amount of items avaliable to purchase of a specific item
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="itemUid">Item UID.</param>
		/// <param name="useSimulationSuccessResponse">If set to <c>true</c> use simulation success response.</param>
		public LeChuckAPIResponse itemStock(Action<ItemStock> callback, string itemUid, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(result)" />
			
			ApiCall apiCall = new ApiCall ("itemStock", 
				(string payload) => 
				{
					
					ItemStock result = null;
					try {
						result = JsonUtility.FromJson<ItemStock> (payload);
						// Same as itemDetail: item always exists and carries the requested uid.
						if (result.item == null) {
							result.item = new Item();
						}
						result.item.uid = itemUid;
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}, 
				new string[1] {itemUid}
			);		
			
			// Call API method
			if (useSimulationSuccessResponse) {
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"item\":{\"id\":\"12\",\"uid\":\"" + itemUid + "\",\"name\":\"test\",\"is_enabled\":\"1\",\"is_buyable\":\"1\",\"is_usable\":\"0\",\"price_minicoins\":\"100\",\"max_stock\":\"100\"},\"stock\":1,\"timestamp\":1422547620822,\"errorType\":\"\",\"errorMessage\":\"\"}");	
			} else {
				return call (apiCall, "{\"success\":false,\"item\":false,\"stock\":false,\"timestamp\":false,\"errorType\":\"NOT_FOUND\",\"errorMessage\":\"Sorry, the page you requested was not found. Exception: Item '" + itemUid + "' not found or has been deleted\"}");
			}
		}
		
		/// <summary>
		/// Retrieve all user's inventory. Some items may have zero stock.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="useSimulationSuccessResponse">If set to <c>true</c> use simulation success response.</param>
		public LeChuckAPIResponse itemInventory(Action<ItemInventory> callback, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(result)" />
			
			ApiCall apiCall = new ApiCall ("itemInventory", 
				(string payload) => 
				{
					ItemInventory result = null;
					try {
						result = JsonUtility.FromJson<ItemInventory> (payload);
						// Replaced by an empty array when missing, as in the failure reply.
						if (result.items == null) {
							result.items = new ItemWithStock[0];
						}
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}
			);		
			
			// Call API method
			if (useSimulationSuccessResponse) {
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"items\":[{\"id\":12,\"stock\":1,\"timestamp\":1422547620822,\"item\":{\"id\":\"12\",\"uid\":\"test\",\"name\":\"test\",\"is_enabled\":\"1\",\"is_buyable\":\"1\",\"is_usable\":\"0\",\"price_minicoins\":\"20\",\"max_stock\":\"1\"}},{\"id\":13,\"stock\":1,\"timestamp\":1422547815663,\"item\":{\"id\":\"13\",\"uid\":\"test2\",\"name\":\"test2\",\"is_enabled\":\"1\",\"is_buyable\":\"1\",\"is_usable\":\"0\",\"price_minicoins\":\"100\",\"max_stock\":\"1\"}}]}");	
			} else {
				return call (apiCall, "{\"success\":false,\"errorType\":\"NOT_FOUND\",\"errorMessage\":\"Sorry, the page you requested was not found.\"}");
			}
		}
		
		/// <summary>
		/// Purchase the desired item (available in a shop view provided by API). 
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="itemUid">Item UID.</param>
		/// <param name="qty">Qty.</param>
		/// <param name="useSimulationSuccessResponse">If set to <c>true</c> use simulation success response.</param>
		public LeChuckAPIResponse itemBuy(Action<ItemPurchaseList> callback, string itemUid, int qty, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(result)" />
			
			ApiCall apiCall = new ApiCall ("itemBuy", 
				(string payload) => 
				{
					
					ItemPurchaseList result = null;
					try {
						result = JsonUtility.FromJson<ItemPurchaseList> (payload);
						// The failure reply sends "items":null, which becomes an empty array.
						if (result.items == null) {
							result.items = new ItemPurchase[0];
						}
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}, 
				new string[2] {itemUid, qty.ToString()}
			);		
			
			// Call API method
			if (useSimulationSuccessResponse) {
				// The simulated purchase echoes uid and qty, sets stock equal to qty, and charges
				// 0.
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"items\":[{\"uid\":\"" + itemUid + "\",\"qty\":" + qty + ",\"stock\":" + qty + ",\"total_minicoins\":0,\"is_dynamic\":false,\"dynamic_payload\":\"\"}]}");	
			} else {
				return call (apiCall, "{\"success\":false,\"errorType\":\"CANCELLED\",\"errorMessage\":\"User cancelled\",\"items\":null}");
			}
		}
		
		/// <summary>
		/// Purchase a dynamic item (directly buy)
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="useSimulationSuccessResponse">If set to <c>true</c> use simulation success response.</param>
		public LeChuckAPIResponse itemBuyDynamic(Action<ItemPurchaseList> callback, int priceInMinicoins, string title, string customIconUrl, string customData, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(result)" />
			
			ApiCall apiCall = new ApiCall ("itemBuy", 
				(string payload) => 
				{
					
					// Uses the same JS method, itemBuy, as a normal purchase, with item uid
					// "dynamic".
					ItemPurchaseList result = null;
					try {
						result = JsonUtility.FromJson<ItemPurchaseList> (payload);
						if (result.items == null) {
							result.items = new ItemPurchase[0];
						}
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}, 
				new string[2] {"dynamic", priceInMinicoins + "|" + title + "|" + customIconUrl + "|" + customData}
			);		
			
			// Call API method
			if (useSimulationSuccessResponse) {
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"items\":[{\"uid\":\"dynamic\",\"qty\":1,\"stock\":0,\"total_minicoins\":0,\"is_dynamic\":false,\"dynamic_payload\":\"" + priceInMinicoins + "|" + title + "|" + customIconUrl + "|" + customData+ "\"}]}");	
			} else {
				return call (apiCall, "{\"success\":false,\"errorType\":\"CANCELLED\",\"errorMessage\":\"User cancelled\",\"items\":null}");
			}
		}
		
		/// <summary>
		/// Call API to consume an item in user's inventory (it must be "usable" and have avaliable stock to consume). Remember: the item must be consumed in some way (example: unlocking a new skin)
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="itemUid">Item UID.</param>
		/// <param name="qty">Qty.</param>
		/// <param name="useSimulationSuccessResponse">If set to <c>true</c> use simulation success response.</param>
		public LeChuckAPIResponse itemConsume(Action<ItemConsume> callback, string itemUid, int qty, bool useSimulationSuccessResponse = true) {
			
			//JS Format: <param name="callback" type="function(result)" />
			
			ApiCall apiCall = new ApiCall ("itemConsume", 
				(string payload) => 
				{
					
					ItemConsume result = null;
					try {
						result = JsonUtility.FromJson<ItemConsume> (payload);
						// On success, qty is taken from the request, since the reply does not
						// carry it.
						if (result.success) {
							result.qty = qty;
						}
					}
					catch (Exception e) {
						warning ("Invalid payload received (" + e.Message + "): " + payload);
					}
					
					callback (result);
					
					return true;
				}, 
				new string[2] {itemUid, qty.ToString()}
			);		
			
			// Call API method
			if (useSimulationSuccessResponse) {
				// Simulated success always reports new_stock 0 for the consumed item.
				return call (apiCall, "{\"success\":true,\"errorType\":\"\",\"errorMessage\":\"\",\"uid\":\"" + itemUid + "\",\"new_stock\":0}");	
			} else {
				return call (apiCall, "{\"success\":false,\"errorType\":\"LIMIT_EXCEEDED\",\"errorMessage\":\"Not enough stock available. User stock: 0 items. Substraction requested: -1 items\",\"uid\":\"" + itemUid + "\",\"newStock\":null}");
			}
		}

		/// <summary>
		/// Reply to getCurrentUserFriends.
		/// </summary>
		public class UserFriends {
			public bool success;
			public string errorType;
			public string errorMessage;
			public UserFriend[] friends;
		}

		/// <summary>
		/// Canvas dimensions from getSize.
		/// </summary>
		public class Size {
			public int width;
			public int height;
		}


		/// <summary>
		/// Serializable so JsonUtility can fill the friends array.
		/// </summary>
		[Serializable]
		public class UserFriend {
			public string id;
			public string uid;
			public int level;
			public string avatar;
			public string avatarBig;
			public string avatarMini;
			public string avatarBody;
			public string avatarAlpha;
			public string profile;
			public long timestamp;
			public bool isInstalled;
		}

		/// <summary>
		/// Cached by the getInfo handler; unityApiVersion is set locally, not by the reply.
		/// </summary>
		public class Info {
			public string unityApiVersion;
			public string apiVersion;
			public string apiId;
			public string locale;
			public string localeLang;
			public bool isExternal;
			public bool isInternal;
			public bool isMobile;
			public string site;
		}

		/// <summary>
		/// Used for the current user (cached during markApiReady) and for getUser replies; isGuest
		/// drives the login and register guards.
		/// </summary>
		public class User {
			public string errorMessage;
			public string errorType;
			public bool success;
			public string id;
			public string uid;
			public int level;
			public string avatar;
			public string avatarBig;
			public string avatarMini;
			public string avatarBody;
			public string avatarAlpha;
			public string profile;
			public bool isGuest;
			public string token;
		}

		/// <summary>
		/// Reply to putStat.
		/// </summary>
		public class StatPut {
			public string errorMessage;
			public string errorType;
			public bool success;
			public int value;
			public string uid;
		}

		/// <summary>
		/// Reply to getStat, with the time of the stored value.
		/// </summary>
		public class StatGet {
			public string errorMessage;
			public string errorType;
			public bool success;
			public int value;
			public string uid;
			public long timestamp;
		}

		/// <summary>
		/// Reply to share: the ids of the users it was sent to.
		/// </summary>
		public class Share {
			public bool success;
			public int[] users;
		}

		/// <summary>
		/// Reply to challenge; customParameters is overwritten with the JSON sent.
		/// </summary>
		public class Challenge {
			public bool success;
			public int[] users;
			public string customParameters;
		}


		/// <summary>
		/// One request: JS method name, optional reply handler (null means fire-and-forget), and
		/// string parameters.
		/// </summary>
		public class ApiCall  {
			public string method;
			public Func<string, bool> callback;
			public string[] parameters;

			/// <summary>
			/// With no extra arguments, C# params gives an empty array, never null, so call can
			/// always pass parameters on.
			/// </summary>
			public ApiCall(string method, Func<string, bool> callback, params string[] parameters) {
				this.method = method;
				this.callback = callback;
				this.parameters = parameters;
			}
		}

	}
}
