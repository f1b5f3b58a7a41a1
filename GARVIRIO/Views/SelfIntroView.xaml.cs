/*
 * Validates a self-introduction form's first, middle and last name and email entries, and moves
 * focus along them as each is filled. Name entries are checked on every text change, while email
 * is checked only when it loses focus. Each check sets its container's error state, turns failing
 * text red, and writes the shared btnStart.IsEnabled from that one field's result alone. The SW
 * switch decides whether the middle name is in the flow, and turning it off clears that field.
 */
using System;

using Syncfusion.XForms.ProgressBar;

using Xamarin.Forms;

using GARVIRIO.Helpers;

namespace GARVIRIO.Views
{
  public partial class SelfIntroView : ContentView
  {
    public SelfIntroView()
    {
      InitializeComponent();

      // Set once at construction; nothing else in this view changes the progress value.
      progress.Progress = 8;
    }

    void FirstName_TextChanged(object sender, TextChangedEventArgs e)
    {
      // A name fails if it is empty, a single character, or rejected by Utils.AllowBasicChars; for
      // example, "J" fails on length even if its character is allowed.
      if (string.IsNullOrEmpty(firstName.Text) ||
        firstName.Text.Length <= 1 ||
        !(Utils.AllowBasicChars.IsMatch(firstName.Text)))
      {
        fNameContainer.ErrorText = "Invalid First Name";
        fNameContainer.HasError = true;
        firstName.TextColor = Color.Red;
        btnStart.IsEnabled = false;
      }
      else
      {
        fNameContainer.HasError = false;
        btnStart.IsEnabled = true;
        // Valid text goes back to the theme's readable colour, white in dark mode and black
        // otherwise, undoing the red set on failure.
        firstName.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;
      }
    }

    void firstName_Unfocused(object sender, FocusEventArgs e)
    {
      if (!string.IsNullOrEmpty(firstName.Text))
      {
        fNameContainer.HasError = false;
        // With the switch on, focus goes to an empty middle name; otherwise it skips to an empty
        // last name. A field that is already filled is never refocused.
        if (SW.IsToggled)
        {
          if (string.IsNullOrEmpty(middleName.Text))
          {
            middleName.Focus();
          }
        }
        else if (string.IsNullOrEmpty(lastName.Text))
        {
          lastName.Focus();
        }
      }
      else
      {
        fNameContainer.HasError = true;
        btnStart.IsEnabled = false;
      }
    }

    void SW_Toggled(object sender, ToggledEventArgs e)
    {
      if (!SW.IsToggled)
      {
        // Setting Text raises TextChanged, so Mi_TextChanged runs with the switch off and clears
        // the middle-name error.
        middleName.Text = string.Empty;
      }
    }

    void Mi_TextChanged(object sender, TextChangedEventArgs e)
    {
      // With the switch off, the middle name isn't required, so only the error is cleared and
      // btnStart keeps its current state.
      if (!SW.IsToggled)
      {
        mNameContainer.HasError = false;
        return;
      }
      // Unlike first and last names, there is no minimum length, so a single allowed character
      // passes.
      var textHasError = string.IsNullOrEmpty(middleName.Text)
                                        || !(Utils.AllowBasicChars.IsMatch(middleName.Text));

      mNameContainer.ErrorText = "Invalid Middle Name";
      mNameContainer.HasError = textHasError;

      middleName.TextColor = textHasError
                                   ? Color.Red
                                   : Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;

      btnStart.IsEnabled = !textHasError;
    }

    void middleName_Unfocused(object sender, FocusEventArgs e)
    {
      if (string.IsNullOrEmpty(middleName.Text))
      {
        mNameContainer.HasError = true;
        btnStart.IsEnabled = false;
      }
      else
      {
        mNameContainer.HasError = false;
        if (string.IsNullOrEmpty(lastName.Text))
        {
          lastName.Focus();
        }
      }
    }

    void LastName_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (string.IsNullOrEmpty(lastName.Text) ||
        lastName.Text.Length <= 1 ||
        !(Utils.AllowBasicChars.IsMatch(lastName.Text)))
      {
        lNameContainer.ErrorText = "Invalid Last Name";
        lNameContainer.HasError = true;
        lastName.TextColor = Color.Red;
        btnStart.IsEnabled = false;

      }
      else
      {
        lNameContainer.HasError = false;
        btnStart.IsEnabled = true;
        lastName.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;
      }
    }

    void lastName_Unfocused(object sender, FocusEventArgs e)
    {
      if (string.IsNullOrEmpty(lastName.Text))
      {
        lNameContainer.HasError = true;
        btnStart.IsEnabled = false;
      }
      else
      {
        lNameContainer.HasError = false;
        // A filled last name hands focus to an empty email entry, the last step of the focus
        // chain.
        if (string.IsNullOrEmpty(email.Text))
        {
          email.Focus();
        }
      }
    }

    void email_Unfocused(object sender, FocusEventArgs e)
    {
      // Email has no TextChanged handler, so it is validated only here against Utils.EmailRegex,
      // and a match enables btnStart from this field alone.
      if (string.IsNullOrEmpty(email.Text) || !Utils.EmailRegex.IsMatch(email.Text))
      {
        emailContainer.ErrorText = "Invalid email";
        emailContainer.HasError = true;
        btnStart.IsEnabled = false;
      }
      else
      {
        emailContainer.HasError = false;
        btnStart.IsEnabled = true;
      }
    }
  }
}
