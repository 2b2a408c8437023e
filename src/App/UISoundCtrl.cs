/*
 * Plays one configured UI sound effect when the chosen trigger fires: a pointer event, enabling or
 * disabling the component, or a direct call to Play. Pointer triggers also need this component
 * enabled and any Button on the object enabled, while enable, disable and Play skip that check.
 * The sound type picks a fixed SoundPlayer method, or for CUSTOM the cue named in m_CustomQue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AppDebug;

using App;

namespace App
{
public class UISoundCtrl : MonoBehaviour , IPointerClickHandler , IPointerDownHandler , IPointerEnterHandler , IPointerUpHandler
{
	/// <summary>
	/// SEの再生トリガー.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnEnter,
		OnDown,
		OnUp,
		OnEnable,
		OnDisable,
	}

	/// <summary>
	/// SEタイプ.
	/// </summary>
	private enum eSEType
	{
		OK,
		CANCEL,
		NG,
		CUSTOM,
		DECIDE
	}


	[SerializeField, Tooltip("再生トリガー")]
	private Trigger m_Trigger;

	[SerializeField, Tooltip("SEタイプ")]
	private eSEType m_SEType;
	[SerializeField, Tooltip("カスタム時の再生キュー名")]
	private string m_CustomQue;


	private bool CanPlay
	{ 
		get 
		{
			// 無効
			if( !enabled )
			{
				return false;
			}

			// An object without a Button counts as playable; with one, its enabled flag decides.
			var button = this.GetComponent<Button>();

			return ( button == null || button.enabled );
		}
	}

	/// <summary>
	/// SEを鳴らす.
	/// </summary>
	private void PlaySound()
	{
		switch(m_SEType)
		{
			case eSEType.OK:
				SoundPlayer.OK();
				break;
			
			case eSEType.CANCEL:
				SoundPlayer.CANCEL();
				break;
			
			case eSEType.NG:
				SoundPlayer.NG();
				break;
			
			case eSEType.CUSTOM:
				SoundPlayer.SE( m_CustomQue );
				break;

			case eSEType.DECIDE:
				SoundPlayer.DECIDE();
				break;
		}
	}

	private void OnEnable()
	{
		if( m_Trigger == Trigger.OnEnable ) this.PlaySound();
	}

	private void OnDisable()
	{
		if( m_Trigger == Trigger.OnDisable ) this.PlaySound();
	}

	public void OnPointerEnter( PointerEventData eventData )
	{
		if( this.CanPlay && m_Trigger == Trigger.OnEnter )
		{
			this.PlaySound();
		}
	}

	public void OnPointerDown( PointerEventData eventData )
	{
		if( this.CanPlay && m_Trigger == Trigger.OnDown )
		{
			this.PlaySound();
		}
	}

	public void OnPointerUp( PointerEventData eventData )
	{
		if( this.CanPlay && m_Trigger == Trigger.OnUp )
		{
			this.PlaySound();
		}
	}

	public void OnPointerClick( PointerEventData eventData )
	{
		if( this.CanPlay && m_Trigger == Trigger.OnClick )
		{
			this.PlaySound();
		}
	}

	/// <summary>
	/// SE 再生
	/// </summary>
	public void Play()
	{
		// Bypasses both the trigger and CanPlay, so callers can play the sound whatever the
		// component's state.
		this.PlaySound();
	}
}
}
