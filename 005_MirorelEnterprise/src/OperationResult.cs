/*
 * Two result holders. The obsolete non-generic one only hands out Result once IsSuccessed is set.
 * The generic one runs a delegate through HelperRoutines.DoActionSecurity, keeps whatever
 * exception that routine hands to its handler, and throws from the Result getter whenever an
 * exception is recorded.
 */
using System;

namespace Mirorel.Enterprise
{
	//-----------------------------------------------
	[Obsolete]
	public class OperationResult
	{
        public bool IsSuccessed { get; set; }
        public int ErrorCode { get; set; }
        public int Message { get; set; }
        private object innerResult;
        public object Result
        {
            get
            {
                // Reading Result before IsSuccessed is true throws, even when a value was stored.
                if (!IsSuccessed)
                    throw new InvalidOperationException("There is no result.");
                return innerResult;
            }
            set { innerResult = value; }
        }

    }
    //-----------------------------------------------
    public class OperationResult<T>
    {
        /// <summary>
        /// One shared static instance per T, marked with an empty Exception. Its properties can be
        /// set, so a change is seen by every user of the field.
        /// </summary>
        public static OperationResult<T> ExceptionInstance = new OperationResult<T>() { Exception = new Exception() };
        public Exception Exception { get; set; }
        private T innerResult;
        public T Result
        {
            get
            {
                ThrowIfNecessary();
                return innerResult;
            }
            set { innerResult = value; }
        }
        //----------------------------
        protected void ThrowIfNecessary()
        {
            // The thrown exception has no inner exception, so the cause must be read from the
            // Exception property.
            if (Exception != null)
                throw new InvalidOperationException();
        }
        //----------------------------
        public static OperationResult<T> CreateInstance(Func<T> func)
        {
            OperationResult<T> result = new OperationResult<T>();
            // The second lambda stores the exception it is given. If func does not return,
            // innerResult keeps default(T).
            HelperRoutines.DoActionSecurity(() => { result.Result = func(); }, (ex) => { result.Exception = ex; });                
            return result;
        }
        //---------------------------
        public static OperationResult<T> CreateExceptionInstance(Exception ex)
        {
            return new OperationResult<T>() { Exception = ex };
        }
    }//class OperationResult<T>
}
