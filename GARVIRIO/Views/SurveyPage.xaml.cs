/*
 * Walks a user through a six-step survey, showing one stacked panel at a time. OnAppearing loads
 * the survey, keeps it in fields, and fills in the labels and question texts. Each Next handler
 * then sends one answer tagged with the survey's customerSurveyID, hides the earlier panels and
 * shows the next one. Steps one to four send a radio choice, step five a slider value, and step
 * six a free-text comment before the closing panel appears. Every handler depends on OnAppearing
 * having set _survey and _questions first.
 */
namespace GARVIRIO.Views
{
    using GARVIRIO.Models;
    using Rg.Plugins.Popup.Extensions;
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyPage : ContentPage
    {
        /// <summary>
        /// Set in OnAppearing; its customerSurveyID goes with every answer and comment that is
        /// sent.
        /// </summary>
        SurveyModel _survey;
        List<Question> _questions = new List<Question>();
        /// <summary>
        /// One more than the number of fetched questions, because the sixth step is a fixed comment
        /// prompt rather than an item from the list.
        /// </summary>
        int _questionCount;

        public SurveyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the page appears, so the survey is fetched again and every label is
        /// rewritten.
        /// </summary>
        protected override async void OnAppearing()
        {
            var SurveyResponse = await App.ServiceManager.GetSurveyModelAsync();
            _survey = SurveyResponse;
            _questions = SurveyResponse.questions;
            // Example: five fetched questions give a count of 6, so the labels read "Question 1 of
            // 6" through "Question 6 of 6".
            _questionCount = _questions.Count + 1;
            QuestionOneLabel.Text = String.Format("Question 1 of {0}", _questionCount);
            SurveyOne.Text = _questions[0].question;
            QuestionTwoLabel.Text = String.Format("Question 2 of {0}", _questionCount);
            QuestionThreeLabel.Text = String.Format("Question 3 of {0}", _questionCount);
            QuestionFourLabel.Text = String.Format("Question 4 of {0}", _questionCount);
            QuestionFiveLabel.Text = String.Format("Question 5 of {0}", _questionCount);
            QuestionSixLabel.Text = String.Format("Question 6 of {0}", _questionCount);

            // Indexes 0 to 4 are read directly, so the fetched list must hold at least five
            // questions.
            SurveyTwo.Text = _questions[1].question;
            SurveyThree.Text = _questions[2].question;
            SurveyFour.Text = _questions[3].question;
            SurveyFive.Text = _questions[4].question;
            // The sixth prompt is fixed text and is not taken from _questions.
            SurveySix.Text = "Why did you answer that way? ";
        }

        async void QuestionOneNext_Clicked(object sender, EventArgs e)
        {
            // The indicator runs while the answer is sent and stops once the next panel is shown.
            Indicator.IsRunning = true;
            // The selected index starts at zero and the rating starts at one, so the first option
            // is sent as rating 1.
            int ResponseOne = SurveyOneRadio.SelectedIndex + 1;
            SendSurveyQuestionModel answer = new SendSurveyQuestionModel
            {
                questionID = _questions[0].questionID,
                rating = ResponseOne,
            };

            // The panels only switch after this call completes, so the user stays on the current
            // question while it is sent.
            await App.ServiceManager.PutSurveyQuestion(answer, _survey.customerSurveyID);

            StackOne.IsVisible = false;
            StackTwo.IsVisible = true;
            Indicator.IsRunning = false;
        }

        async void QuestionTwoNext_Clicked(object sender, EventArgs e)
        {
            Indicator.IsRunning = true;
            int ResponseTwo = SurveyTwoRadio.SelectedIndex + 1; 
            SendSurveyQuestionModel answer = new SendSurveyQuestionModel
            {
                questionID = _questions[1].questionID,
                rating = ResponseTwo,
            };

            await App.ServiceManager.PutSurveyQuestion(answer, _survey.customerSurveyID);

            StackOne.IsVisible = false;
            StackTwo.IsVisible = false;
            StackThree.IsVisible = true;
            Indicator.IsRunning = false;
        }

        async void QuestionThreeNext_Clicked(object sender, EventArgs e)
        {
            Indicator.IsRunning = true;
            int ResponseThree = SurveyThreeRadio.SelectedIndex + 1;
            SendSurveyQuestionModel answer = new SendSurveyQuestionModel
            {
                questionID = _questions[2].questionID,
                rating = ResponseThree,
            };

            await App.ServiceManager.PutSurveyQuestion(answer, _survey.customerSurveyID);

            StackOne.IsVisible = false;
            StackTwo.IsVisible = false;
            StackThree.IsVisible = false;
            StackFour.IsVisible = true;
            Indicator.IsRunning = false;
        }

        async void QuestionFourNext_Clicked(object sender, EventArgs e)
        {
            Indicator.IsRunning = true;
            int ResponseFour = SurveyFourRadio.SelectedIndex + 1;
            SendSurveyQuestionModel answer = new SendSurveyQuestionModel
            {
                questionID = _questions[3].questionID,
                rating = ResponseFour,
            };

            await App.ServiceManager.PutSurveyQuestion(answer, _survey.customerSurveyID);

            StackOne.IsVisible = false;
            StackTwo.IsVisible = false;
            StackThree.IsVisible = false;
            StackFour.IsVisible = false;
            StackFive.IsVisible = true;
            Indicator.IsRunning = false;
        }

        async void QuestionFiveNext_Clicked(object sender, EventArgs e)
        {
            Indicator.IsRunning = true;
            // Convert.ToInt32 rounds to the nearest integer and sends halves to the even number,
            // so 3.5 becomes 4 and 2.5 becomes 2.
            int SurveyOneAnswer = Convert.ToInt32(servaySlider.Value);
            SendSurveyQuestionModel answer = new SendSurveyQuestionModel
            {
                questionID = _questions[4].questionID,
                rating = SurveyOneAnswer,
            };

            await App.ServiceManager.PutSurveyQuestion(answer, _survey.customerSurveyID);

            StackOne.IsVisible = false;
            StackTwo.IsVisible = false;
            StackThree.IsVisible = false;
            StackFour.IsVisible = false;
            StackFive.IsVisible = false;
            StackSix.IsVisible = true;
            Indicator.IsRunning = false;
        }

        async void QuestionSixNext_Clicked(object sender, EventArgs e)
        {
            // A comment is required: only non-empty text is sent and moves the page on to the
            // closing panel.
            if (!string.IsNullOrEmpty(QuestionSixComments.Text))
            {
                Indicator.IsRunning = true;
                SendSurveyCommentsModel answer = new SendSurveyCommentsModel
                {
                    comment = QuestionSixComments.Text,
                };

                await App.ServiceManager.PutSurveyComments(answer, _survey.customerSurveyID);

                StackOne.IsVisible = false;
                StackTwo.IsVisible = false;
                StackThree.IsVisible = false;
                StackFour.IsVisible = false;
                StackFive.IsVisible = false;
                StackSix.IsVisible = false;
                // The heading panel is hidden together with the question panels, so only the
                // closing panel stays visible.
                Howarewedoing.IsVisible = false;
                StackSeven.IsVisible = true;
                Indicator.IsRunning = false;
            }
            else if (string.IsNullOrEmpty(QuestionSixComments.Text))
            {
                // The user stays on the comment step until some text is entered.
                await DisplayAlert("Empty comment's field", "Please enter a comment", "OK");
            }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            Indicator.IsRunning = false;
            // Opens a popup page over the survey and then removes the survey page from the
            // navigation stack.
            Navigation.PushPopupAsync(new TrustPilotPage());
            Navigation.PopAsync();
        }
    }
}
