/*
 * Shows one chat macro slot as a label and lets the player edit it in an input field opened by the
 * edit button. When editing ends with changed text that has no banned word, the text is saved to
 * the server, then copied into the local account data and the label. The send button puts the text
 * into the chat popup on the previous panel and submits it. Init must be called to set the slot,
 * message and close callback, while OnEnable subscribes the handlers, which end when the component
 * is disabled.
 */
using UniRx ;
using UnityEngine ;
using UnityEngine.UI ;

public class ChatMacroItem : MonoBehaviour
{
    public CustomText MsgText;
    public InputField InputField;
    public ExtendButton SendButton;
    public ExtendButton EditButton;

    /// <summary>
    /// Slot number, used as the label prefix and sent with the save request.
    /// </summary>
    private int Slot;
    private System.Action ClosePopup;
    /// <summary>
    /// Last saved or initial message; if editing ends with the same text, the server call is
    /// skipped.
    /// </summary>
    private string PrevMsg;

    private void OnEnable()
    {
        // TakeUntilDisable ends each subscription on disable, so enabling the component again does
        // not stack duplicate handlers.
        EditButton.OnClickAsObservable()
            .TakeUntilDisable( this )
            .Subscribe( _=>
                {
                    MsgText.SetActive( false );
                    InputField.SetActive( true );
                    InputField.ActivateInputField();
                    InputField.Select();
                }
            )
            .AddTo( this );

        InputField.OnEndEditAsObservable()
            .TakeUntilDisable( this )
            .Subscribe( _ =>
                {
                    InputField.DeactivateInputField();
                    MsgText.SetActive( true );
                    InputField.SetActive( false );

                    if( PrevMsg == InputField.text )
                    {
                        return;
                    }

                    // A banned word reopens the editor by invoking the edit button's click, which
                    // keeps the rejected text in the field.
                    if( !string.IsNullOrEmpty( WordManager.GetBannedWord( InputField.text, true ) ) )
                    {
                        this.EditButton.onClick.Invoke();
                        return;
                    }

                    MonoBehaviourSingleton<HTTPNetworkManager>
                        .Instance
                        .SetChatMacro_AsObservable( Slot, InputField.text )
                        .Subscribe( data =>
                            {
                                // The local account copy takes the Slot and Msg values the server
                                // sends back, not the field's text.
                                MonoBehaviourSingleton<MyAccountInfo>
                                    .Instance
                                    .SetChatMacro( data[ "Slot" ].AsInt, data[ "Msg" ].Value );
                                OnChangedMsg( InputField.text );
                                // Send stays hidden while the saved text is empty.
                                SendButton.SetActive( !string.IsNullOrEmpty( InputField.textComponent.text ) );
                                MonoBehaviourSingleton<DialogManager>
                                    .Instance
                                    .CreateMessage( "ChatMacro_Set_Success" );

                            }
                        );
                }
            )
            .AddTo( this );

        this.SendButton
            .OnClickAsObservable()
            .TakeUntilDisable( this )
            .Subscribe( _=>
                {
                    var chatPopup = MonoBehaviourSingleton<PanelLayerManager>.Instance
                                            .GetPrevPanelSettingInfo().CurrentPanel
                                            .GetComponentInChildren<ChatPopup>();
                    // If no chat popup is found under the previous panel, nothing is sent and the
                    // close callback is not called.
                    if( chatPopup != null )
                    {
                        Util.SetInputFieldText( chatPopup.ChatInputField, this.InputField.text );
                        chatPopup.OnEndEditChat( true );
                        if( ClosePopup != null )
                        {
                            ClosePopup();
                        }
                    }
                }
            )
            .AddTo( this );
    }

    public void Init( int slot, string msg, System.Action onSend )
    {
        this.Slot = slot;
        this.InputField.text = msg;
        this.ClosePopup = onSend;
        this.SendButton.SetActive( !string.IsNullOrEmpty( msg ) );
        this.InputField.SetActive( false );
        OnChangedMsg( msg );
    }

    private void OnChangedMsg( string newMsg )
    {
        PrevMsg = newMsg;
        // For example, slot 3 with message "Hi" shows "3. Hi".
        MsgText.text = $"{ Slot }. { newMsg }";
    }
}
