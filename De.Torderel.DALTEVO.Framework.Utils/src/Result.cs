/*
 * Outcome of a framework operation: a success flag and a message. Framework methods return it
 * instead of throwing.
 */
namespace De.Torderel.DALTEVO.Framework.Utils
{
    public class Result
    {
        public Result() : this(false, "") { }

        public Result(bool opSucceeded, string errMsg)
        {
            OpSucceeded = opSucceeded;
            ErrMsg = errMsg;
        }

        public bool OpSucceeded { get; set; }

        public string ErrMsg { get; set; }
    }
}
