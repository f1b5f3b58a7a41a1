namespace GARVIRIO.Enums
{
    /// <summary>
    /// Wizard steps by their index in RegistrationWizardViewModel.ApplyWizardCollection.
    /// </summary>
    public enum SignupStepsEnums
    {
        EmploymentBenefits = 6,
        EmploymentIncome = 7,
        PersonalInformationCont = 9,
        Verification = 10,
        Legal = 13,
        PreapprovedLoans = 14,
        Funding = 15,
        Denial = 17
    }
}
