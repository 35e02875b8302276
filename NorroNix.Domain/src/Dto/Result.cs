namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// The outcome of an operation: success, or failure with the error text.
    /// </summary>
    public class Result
    {
        private Result(bool isSuccess, string error)
        {
            IsSuccess = isSuccess;
            Error = error;
        }

        public string Error { get; }

        public bool IsSuccess { get; }

        public static Result Failure(string error) => new Result(false, error);

        public static Result Success() => new Result(true, string.Empty);
    }
}
