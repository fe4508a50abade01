namespace GalraLio.MyGym.Logic.UserReport.api
{
    /// <summary>
    /// The stage of the user report: none (Idle), being created, ready to submit, being submitted,
    /// or a failed submit shown as Error. ShowingForm and SubmittingForm are the form's own stages.
    /// </summary>
    public enum UserReportingState
    {
        Idle,
        Creating,
        Ready,
        Submitting,
        Error,
        ShowingForm,
        SubmittingForm,
    }
}
