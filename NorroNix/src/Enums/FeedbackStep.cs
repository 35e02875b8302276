/*
 * Feedback form steps; Initial, value 0, is the default value.
 */
namespace NorroNix.Enums;

public enum FeedbackStep
{
    Initial,
    LeaveComment,
    SuggestImprovement,
    ReportProblem
}
