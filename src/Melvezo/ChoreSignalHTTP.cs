/*
 * Wraps a BestHTTP request as a chore signal: the constructor subscribes and sends the request,
 * and the response handler stores the response and triggers the signal.
 */
using BestHTTP;
using JetBrains.Annotations;

namespace Melvezo
{
    public class ChoreSignalHTTP : ChoreSignal
    {
        public HTTPRequest Request;
        public HTTPResponse Response;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ChoreSignalHTTP(HTTPRequest request)
        {
            Request = request;
            request.Callback += Callback;
            // The request is sent here; the signal fires when its callback runs.
            request.Send();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Callback(HTTPRequest request, HTTPResponse response)
        {
            Response = response;
            // The handler detaches before Trigger, so it runs at most once per request.
            request.Callback -= Callback;
            Request = request;
            Trigger();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Cancel()
        {
            var request = Request;
            // Cancel only detaches the handler; nothing here aborts the request, so a later
            // response is simply not recorded.
            request.Callback -= Callback;
            base.Cancel();
        }
    }
}
