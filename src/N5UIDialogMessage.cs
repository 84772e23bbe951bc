/*
 * A generic message box with either a single OK button or an OK/Cancel pair. Initialize hides all
 * three buttons, shows the set for the requested type and stores the callback. The overload that
 * takes labels also sets the OK and Cancel texts. Each button closes the box and then reports OK
 * or CANCEL to the stored callback, if there is one.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class N5UIDialogMessage : MonoBehaviour {
	public enum Type {
		OK,
		OKCANCEL
	};

	public enum Result {
		OK,
		CANCEL
	};
	
	public Type					type;

	// UI
	public Text					textOK;
	public Text					textCancel;
	public Text					textTitle;
	public Text					textMessage;

	// Button List
	public Button					buttonOK_OK;
	public Button					buttonOKCANCEL_OK;
	public Button					buttonOKCANCEL_CANCEL;

	/// <summary>
	/// The callback is kept until the next Initialize replaces it, so each call must pass its own
	/// callback or null.
	/// </summary>
	private Action<Result>			delegateResult = null;

	public void Close() {
		gameObject.SetActive (false);
	}
	
	public void Initialize(Type inType, string inTitle, string inMessage, Action<Result> inDelegate) {

		// All buttons are hidden first so that a box reused for another type does not keep the
		// previous type's buttons.
		buttonOK_OK.gameObject.SetActive (false);
		buttonOKCANCEL_OK.gameObject.SetActive (false);
		buttonOKCANCEL_CANCEL.gameObject.SetActive (false);
		
		if( inType == Type.OK ) {
			buttonOK_OK.gameObject.SetActive( true );
		} else if ( inType == Type.OKCANCEL ) {
			buttonOKCANCEL_OK.gameObject.SetActive( true );
			buttonOKCANCEL_CANCEL.gameObject.SetActive( true );
		} else {
			Close();
    	}

		delegateResult = inDelegate;

		type 						= inType;
		textTitle.text				= inTitle;
		textMessage.text			= inMessage;

	}

	public void Initialize(Type inType, string inTitle, string inMessage, string inOK, string inCancel, Action<Result> inDelegate) {
		
		buttonOK_OK.gameObject.SetActive (false);
		buttonOKCANCEL_OK.gameObject.SetActive (false);
		buttonOKCANCEL_CANCEL.gameObject.SetActive (false);
		
		if( inType == Type.OK ) {
			buttonOK_OK.gameObject.SetActive( true );
		} else if ( inType == Type.OKCANCEL ) {
			buttonOKCANCEL_OK.gameObject.SetActive( true );
			buttonOKCANCEL_CANCEL.gameObject.SetActive( true );
		} else {
			Close();
    	}

		delegateResult 				= inDelegate;

		type 						= inType;
		textTitle.text				= inTitle;
		textMessage.text			= inMessage;
		textOK.text					= inOK;
		textCancel.text				= inCancel;
		
	}

	// Use this for initialization
	void Awake () {
		buttonOK_OK.onClick.AddListener( () => {
			Close();

			// Closing happens before the callback, so the callback can reopen this box with new
			// content without it being hidden afterwards.
			if( delegateResult != null ) delegateResult( Result.OK );
		});
		buttonOKCANCEL_OK.onClick.AddListener( () => {
			Close();
			
			if( delegateResult != null ) delegateResult( Result.OK );
		});
		buttonOKCANCEL_CANCEL.onClick.AddListener( () => {
			Close();

			if( delegateResult != null ) delegateResult( Result.CANCEL );
		});
	}

	void OnEnable() {
	}
}
