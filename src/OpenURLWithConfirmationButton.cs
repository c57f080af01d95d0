
/// <summary>
/// Asks for confirmation through ConfirmationPopup before opening the URL; the base click runs only
/// when the callback reports confirmed.
/// </summary>
public class OpenURLWithConfirmationButton : OpenURLButton
{
    protected override void OnClick()
    {
        ConfirmationPopup.Instance.Display("You are about to leave the game and open a website. Would you like to continue?", OnConfirmation);
    }

    private void OnConfirmation(bool confirmed)
    {
        if (confirmed)
        {
            base.OnClick();
        }
    }
}
