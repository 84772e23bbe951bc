using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

public sealed class LsEventListener {

	#region Singleton
	private LsEventListener(){}
	
	/// <summary>
	/// The instance is created once when the type initialises, and the private constructor prevents
	/// any other.
	/// </summary>
	private static readonly LsEventListener instance = new LsEventListener();
	
	public static LsEventListener Instance{
		get{
			return instance;	
		}
	}
	#endregion





	/// <summary>
	/// Dictionary. key is a string. value is a Method struct.
	/// </summary>
	private Multimap<string, MethodStruct> m_ListenerDatabase = new Multimap<string, MethodStruct>();





	/// <summary>
	/// Event struct key
	/// </summary>
	private struct MethodStruct{
		public string listenerMethodName;
		public MonoBehaviour listener;
		public GameObject listenerGameObject;

		public MethodStruct (string listenerMethodName, MonoBehaviour listener, GameObject targetGameObject) {
			this.listenerMethodName = listenerMethodName;
			this.listener = listener;
			this.listenerGameObject = targetGameObject;
		}
	}

	/// <summary>
	/// A queued broadcast that waits until timeAccum passes timeDelay.
	/// </summary>
	private class Message {
		public GameObject targetObject;
		public string methodName;
		public object[] arrayParam;
		public float timeDelay;
		public float timeAccum;

		public Message ( string inMethod, float inDelay, GameObject inTarget, object[] inParam) {
			timeAccum = 0;
			targetObject = inTarget;
			timeDelay = inDelay;
			methodName = inMethod;
			// The arguments are copied into a new array when queued. A null array instead of
			// params throws here.
			arrayParam = new object[inParam.Length];
			for( int i=0; i < arrayParam.Length; i++ ) {
				arrayParam[i] = inParam[i];
			}
		}

	}

	/// <summary>
	/// These lists are static and shared by every caller, and only Update drains them.
	/// </summary>
	private static List<Message> listMessage = new List<Message>();
	private static List<Message> listMessageDelete = new List<Message>();

	/// <summary>
	/// Determines if there is method of instance with the specified eventNameAndMethodName.
	/// </summary>
	/// <returns><c>true</c> if there is method the specified eventNameAndMethodName; otherwise, <c>false</c>.</returns>
	/// <param name="eventNameAndMethodName">Event name and method name.</param>
	public static bool IsThereMethod ( string eventNameAndMethodName ) {

		return instance.m_ListenerDatabase.ContainsKey( eventNameAndMethodName ) && instance.m_ListenerDatabase[eventNameAndMethodName].Count > 0;
	}

	/// <summary>
	/// Adds the listener. Method name is equals to Event name.
	/// </summary>
	/// <param name="eventNameAndMethodName">Event name and method name.</param>
	/// <param name="listener">Listener.</param>
	public static void AddListener ( string eventNameAndMethodName, MonoBehaviour listener ) {

		// The event name also serves as the method name, and the listener's own GameObject becomes
		// its target filter.
		AddListener(eventNameAndMethodName, eventNameAndMethodName, listener, listener.gameObject);
	}

	/// <summary>
	/// Adds the listener.
	/// </summary>
	/// <param name="eventNameAndMethodName">Event name and method name.</param>
	/// <param name="listenerMethodName">Listener method name.</param>
	/// <param name="listener">Listener.</param>
	/// <param name="listenerGameObject">Listener game object.</param>
	private static void AddListener ( string eventNameAndMethodName, string listenerMethodName, MonoBehaviour listener, GameObject listenerGameObject) {

		// Check listener object is empty or method is not set or already registered method.
		if ( string.IsNullOrEmpty(eventNameAndMethodName) || listener == null || listenerMethodName == null || instance.m_ListenerDatabase.ContainsValue( eventNameAndMethodName, new MethodStruct(listenerMethodName, listener, listenerGameObject ) ) ) {
			// Registration is skipped silently for a blank event name, a null listener or method
			// name, or an identical name/listener/object entry.
			return;
		}

		Type classType = listener.GetType ();

		// Check there is method in class.
		MethodInfo methodInfo = classType.GetMethod( listenerMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
		
		// Only the listener's own type and its direct base are searched, not deeper ancestors.
		if ( methodInfo == null ) {
			// Find method on base type.
			methodInfo = classType.BaseType.GetMethod( listenerMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
		}

		if ( methodInfo == null ) {
			// A missing method means nothing is registered and no error is raised.
			return;
		}

		instance.m_ListenerDatabase.Add( eventNameAndMethodName, new MethodStruct( listenerMethodName, listener, listenerGameObject ) );
	}

	/// <summary>
	/// Removes the listener.
	/// </summary>
	/// <param name="listener">Listener.</param>
	public static void RemoveListener ( MonoBehaviour listener ) {

		// For fast search, iterate key at first.
		foreach (var eventNameAndMethodName in instance.m_ListenerDatabase.Keys) {
			
			// Iterate value by eventname.
			foreach (var item in instance.m_ListenerDatabase[eventNameAndMethodName]) {

				// Find target and remove.
				if( listener == item.listener ) {
					instance.m_ListenerDatabase.Remove( eventNameAndMethodName, item );
					// Only the first entry for this listener under each event is removed.
					break;
				}
			}
		}
	}

	/// <summary>
	/// Broadcast the specified eventNameAndMethodName, inDelay, inTarget and args.
	/// </summary>
	/// <param name="eventNameAndMethodName">Event name and method name.</param>
	/// <param name="inDelay">In delay.</param>
	/// <param name="inTarget">In target.</param>
	/// <param name="args">Arguments.</param>
	public static void BroadcastDelayed ( string eventNameAndMethodName, float inDelay, GameObject inTarget, params object[] args) {

		listMessage.Add( new Message(eventNameAndMethodName, inDelay, inTarget, args) );
	}

	/// <summary>
	/// This must be called by the owner each frame. The check is strict, so with a 0.5 delay and
	/// steps of 0.2 the message fires on the third call (0.6).
	/// </summary>
	public static void Update ( float deltaTime ) {

		listMessageDelete.Clear();

		for( int i=0; i < listMessage.Count; i++) {
			Message tMessage = listMessage[i];

			tMessage.timeAccum += deltaTime;

			if( tMessage.timeAccum > tMessage.timeDelay ) {
				// Due messages are collected first and fired afterwards, so listMessage is not
				// changed while it is being indexed.
				listMessageDelete.Add( tMessage );
			}
		}

		foreach (var item in listMessageDelete) {

			// Unity's bool conversion is false for a destroyed target, so its message falls back
			// to a broadcast to everyone.
			if ( item.targetObject ) {
				BroadcastToTarget( item.methodName, item.targetObject, item.arrayParam );
			} else {
				Broadcast( item.methodName,item.arrayParam );
			}

			listMessage.Remove ( item );
		}
		
	}

	/// <summary>
	/// Broadcast the specified eventNameAndMethodName and args.
	/// </summary>
	/// <param name="eventNameAndMethodName">Event name and method name.</param>
	/// <param name="args">Arguments.</param>
	public static void Broadcast ( string eventNameAndMethodName, params object[] args ) {

		// This fills the shared activeList and prunes destroyed listeners.
		CheckListenerObject(eventNameAndMethodName);

		// Get event query by event name. Key is event name. value is MethodStruct.
		List<MethodStruct> eventQueueList = new List<MethodStruct>( activeList );

		// Fire event.
		for ( int i = 0; i < eventQueueList.Count; i++ ) {

			// Get Event struct.
			MethodStruct methodStruct = eventQueueList[i];

			// Get listener class type.
			Type classType = methodStruct.listener.GetType();

			// Get method info
			MethodInfo methodInfo = classType.GetMethod( methodStruct.listenerMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );

			if ( methodInfo == null ) {
				// Find method on base type, as AddListener does.
				methodInfo = classType.BaseType.GetMethod( methodStruct.listenerMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
			}

			// There is no method.
			if ( methodInfo == null ) {
				continue;
			}

			// An exception thrown inside the handler arrives wrapped in TargetInvocationException,
			// which is not caught, so it leaves Broadcast.
			try {
				// Invoke method with args.
				methodInfo.Invoke( methodStruct.listener, args );
			} catch ( TargetException ) {
				Debug.LogWarning( "Target Method: " + methodInfo.Name + " is wrong." );
			} catch ( ArgumentException ) {
				Debug.LogWarning( "Target Method: " + methodInfo.Name + " has wrong parameter matches." );
			} catch ( TargetParameterCountException ) {
				Debug.LogWarning( "Target Method: " + methodInfo.Name + " has different number of parameters." );
			}
		}
	}

	/// <summary>
	/// Delivers only to entries whose GameObject matches targetGameObject. An entry with no
	/// GameObject receives every targeted call.
	/// </summary>
	public static void BroadcastToTarget ( string eventNameAndMethodName, GameObject targetGameObject, params object[] args ) {

		CheckListenerObject(eventNameAndMethodName);

		// A handler may broadcast again and clear activeList, so the loop runs over a copy.
		List<MethodStruct> eventQueueList = new List<MethodStruct>( activeList );

		// Fire event.
		for ( int i = 0; i < eventQueueList.Count; i++ ) {

			// Get Event struct.
			MethodStruct methodStruct = eventQueueList[i];

			// Check target game object.
			if (methodStruct.listenerGameObject != null && targetGameObject != methodStruct.listenerGameObject) {
				continue;
			}

			// Get listener class type.
			Type classType = methodStruct.listener.GetType();

			// Get method info
			MethodInfo methodInfo = classType.GetMethod( methodStruct.listenerMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
			
			if ( methodInfo == null ) {
				// Find method on base type.
				methodInfo= classType.BaseType.GetMethod( methodStruct.listenerMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
			}

			if ( methodInfo == null ) {
				return;
			}

			try {
				// Invoke method with args.
				methodInfo.Invoke( methodStruct.listener, args );
			} catch ( TargetException ) {
				Debug.LogWarning( "Target Method: " + methodInfo.Name + " is wrong." );
			} catch ( ArgumentException ) {
				Debug.LogWarning( "Target Method: " + methodInfo.Name + " has wrong parameter matches." );
			} catch ( TargetParameterCountException ) {
				Debug.LogWarning( "Target Method: " + methodInfo.Name + " has different number of parameters." );
			}
		}
	}

	/// <summary>
	/// These are reused buffers that every broadcast overwrites. Broadcast copies activeList
	/// because a handler may broadcast again and clear it.
	/// </summary>
	private static List<MethodStruct> activeList = new List<MethodStruct>();
	private static List<MethodStruct> deactiveList = new List<MethodStruct>();

	private static void CheckListenerObject (string eventName)
	{
		activeList.Clear ();
		deactiveList.Clear ();

		foreach (var item in instance.m_ListenerDatabase[eventName]) {
			 
			// The Unity overloaded bool is false once the MonoBehaviour is destroyed.
			if (item.listener) {
				activeList.Add (item);
			} else {
				deactiveList.Add (item);
			}
		}

		foreach (var item in deactiveList) {
			// Pruning runs after the scan so the database is not modified while its values are
			// being enumerated.
			RemoveListener (item.listener);
		}
	}
}
