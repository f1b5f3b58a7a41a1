/*
 * Supplies the three slides of the verification carousel. They are built once in the constructor
 * into an observable collection that the page binds through CarosalCollection. Each slide carries
 * its step number, header and detail text, image names and arrow images.
 */
using System.Collections.ObjectModel;
using GARVIRIO.Models;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class VerificationViewModel : BaseViewModel
    {
        private ObservableCollection<CarosalData> _carosalData;

        /// <summary>
        /// The collection must exist before the fill call, which adds to the backing field
        /// directly.
        /// </summary>
        public VerificationViewModel()
        {
            _carosalData = new ObservableCollection<CarosalData>();
            GetVerificationCarosalCollection();
        }

        public ObservableCollection<CarosalData> CarosalCollection { get => _carosalData; set => SetProperty(ref _carosalData, value); }

        private void GetVerificationCarosalCollection()
        {
            // The first slide hides the back arrow and the last hides the next arrow, so paging
            // stops at both ends; the middle slide shows both.
            _carosalData.Add(new CarosalData
            {
                Count = 1,
                HeaderDescription = "Enter your online banking credentials into secure third-party portal",
                ContentDescription = "(Don't worry, we will not here access to this information)",
                ImageUrl = "type.png",
                LeftArrowImage = "ic_prev_arrow.png",
                RightArrowImage = "ic_next_arrow.png",
                IsBackVisible = false,
                IsNextVisible = true
            });
            _carosalData.Add(new CarosalData
            {
                Count = 2,
                HeaderDescription = "Harbor Lending will receive a read only copy of your bank transactions and review your request.",
                ContentDescription = "",
                ImageUrl = "document.png",
                LeftArrowImage = "ic_prev_arrow.png",
                RightArrowImage = "ic_next_arrow.png",
                IsBackVisible = true,
                IsNextVisible = true
            });

            // Only this slide sets the extra comment and phone images alongside its main image.
            _carosalData.Add(new CarosalData
            {
                Count = 3,
                HeaderDescription = "You will be cantacted with a decision",
                ContentDescription = "(we do our best to use your preferred contact method.)",
                ImageUrlComment = "comment.png",
                ImageUrl = "good.png",
                ImageUrlPhone = "phone.png",
                LeftArrowImage = "ic_prev_arrow.png",
                RightArrowImage = "ic_next_arrow.png",
                IsBackVisible = true,
                IsNextVisible = false
            });
        }
    }
}
