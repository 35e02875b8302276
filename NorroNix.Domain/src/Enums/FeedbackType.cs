namespace NorroNix.Domain.Enums
{
    /// <summary>
    /// Kind of feedback sent.
    /// </summary>
    public enum FeedbackType
    {
        Comment,

        Improvement,

        /// <summary>
        /// A problem report or a question.
        /// </summary>
        Problem
    }
}
