/*
 * One option of a contract Section, with its title, control strings and replacement text. Writes
 * to isChecked go through BaseViewModel.SetProperty, which receives the backing field by ref, so
 * the checked state passes through the base class.
 */
namespace GARVIRIO.Models
{
    using Newtonsoft.Json;
    using GARVIRIO.ViewModels;
    public class Option : BaseViewModel
    {
        private bool _isChecked;
        public string checkedControl { get; set; }
        public string control { get; set; }
        public bool isChecked { 
            get
            {
                return _isChecked;
            }
            set
            {
                SetProperty(ref _isChecked, value);
            }
        }
        public bool isOptional { get; set; }
        public int optionID { get; set; }
        public string replaceText { get; set; }
        public string title { get; set; }
    }    
}
