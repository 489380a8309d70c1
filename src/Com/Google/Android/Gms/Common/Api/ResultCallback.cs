/*
 * Generic callback whose type parameter must implement Result, so onResult always receives an
 * object that can report its Status.
 */
namespace Com.Google.Android.Gms.Common.Api
{
    /// <a href=" https://developers.google.com/android/reference/com/google/android/gms/common/api/ResultCallback ">https://developers.google.com/android/reference/com/google/android/gms/common/api/ResultCallback</a>
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }
}
