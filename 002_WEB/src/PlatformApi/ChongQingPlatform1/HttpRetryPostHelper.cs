/*
 * Wraps HTTP POSTs to the platform in one shared HttpClient guarded by one process-wide circuit
 * breaker. Each call asks the breaker for permission and waits one second. It then links the
 * caller's token, a timeout and the breaker's current cancellation token, and sends once. A 2xx
 * response records success and returns the body; any exception records a failure and yields null.
 * Three failures without a success in between open the breaker for ninety seconds, during which
 * calls return null at once, and opening it also cancels requests already in flight through the
 * shared token source.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using log4net;

namespace 隧道施工人员安全管理系统_WEB_.PlatformApi.ChongQingPlatform1
{
    /// <summary>
    /// A two-state breaker guarded by one lock: Closed lets calls through, and Open refuses them
    /// until the timeout has passed, when the next AllowRequest closes it. Failures build up until
    /// a success resets them, so they need not be consecutive in time, only without a success
    /// between them.
    /// </summary>
    public class CircuitBreaker
    {
        private readonly int _failureThreshold;
        private readonly TimeSpan _openTimeout;
        private readonly object _lock = new object();
        private CircuitBreakerState _state = CircuitBreakerState.Closed;
        private int _failureCount = 0;
        /// <summary>
        /// This is set each time the failure count reaches the threshold, so a failure recorded
        /// while already open restarts the timeout.
        /// </summary>
        private DateTime _openTime;

        /// <summary>
        /// The event is raised while _lock is held, so handlers run inside the breaker's critical
        /// section.
        /// </summary>
        public event EventHandler<CircuitBreakerState> StateChanged;

        public CircuitBreaker(int failureThreshold = 3, int openTimeoutSeconds = 90)
        {
            _failureThreshold = failureThreshold;
            _openTimeout = TimeSpan.FromSeconds(openTimeoutSeconds);
        }

        public CircuitBreakerState State
        {
            get
            {
                lock (_lock)
                {
                    return _state;
                }
            }
        }

        public bool AllowRequest()
        {
            lock (_lock)
            {
                switch (_state)
                {
                    case CircuitBreakerState.Closed:
                        return true;
                    case CircuitBreakerState.Open:
                        {
                            // Example with the defaults: if the breaker opened at t, a call at
                            // t+89 s is refused, and a call at t+90 s closes the breaker, clears
                            // the count and is allowed.
                            if (DateTime.Now - _openTime >= _openTimeout)
                            {
                                _state = CircuitBreakerState.Closed;
                                _failureCount = 0;
                                OnStateChanged(CircuitBreakerState.Closed);
                                return true;
                            }
                            return false;
                        }
                }
            }

            // This is reached only for a state other than Closed or Open, and such a state is let
            // through.
            return true;
        }

        /// <summary>
        /// Resets the count on every success and raises StateChanged(Closed) even when the breaker
        /// is already closed.
        /// </summary>
        public void RecordSuccess()
        {
            lock (_lock)
            {
                _failureCount = 0;
                _state = CircuitBreakerState.Closed;
                OnStateChanged(CircuitBreakerState.Closed);
            }
        }

        public void RecordFailure()
        {
            lock (_lock)
            {
                // With a threshold of 3, the first two failures only count, the third opens the
                // breaker, and any further failure before a success opens it again with a new
                // _openTime.
                _failureCount++;
                if (_failureCount >= _failureThreshold)
                {
                    _state = CircuitBreakerState.Open;
                    _openTime = DateTime.Now;
                    OnStateChanged(CircuitBreakerState.Open);
                }
            }
        }

        private void OnStateChanged(CircuitBreakerState newState)
        {
            StateChanged?.Invoke(this, newState);
        }
    }

    public class HttpRetryPostHelper
    {

        // 全局HttpClient
        private static readonly HttpClient _httpClient;

        // 全局熔断器
        private static readonly CircuitBreaker _circuitBreaker;
        /// <summary>
        /// Replaced each time the breaker opens, so requests started afterwards link to a fresh,
        /// uncancelled token while those linked to the old one are cancelled.
        /// </summary>
        private static CancellationTokenSource _circuitBreakerCts;

        /// <summary>
        /// Runs once before first use; every caller in the process shares this client, breaker and
        /// token source.
        /// </summary>
        static HttpRetryPostHelper()
        {
            _httpClient = new HttpClient();

            // 初始化熔断器（失败阈值3次，打开时间90秒）
            _circuitBreaker = new CircuitBreaker(3, 90);
            _circuitBreakerCts = new CancellationTokenSource();

            _circuitBreaker.StateChanged += OnCircuitBreakerStateChanged;
        }

        private static void OnCircuitBreakerStateChanged(object sender, CircuitBreakerState newState)
        {
            // Only Open triggers cancellation; a change to Closed does nothing here.
            if (newState == CircuitBreakerState.Open)
            {
                // 当熔断器打开时，触发取消
                _circuitBreakerCts.Cancel();
                _circuitBreakerCts = new CancellationTokenSource(); // 创建新的CTS
            }
        }
        /// <summary>
        /// 带熔断器、全局限流和自定义Header的HttpClient POST封装（System.Net.Http实现）
        /// </summary>
        /// <param name="uri">请求地址</param>
        /// <param name="headers">自定义请求头</param>
        /// <param name="content">请求体内容</param>
        /// <param name="timeoutSeconds">单次请求超时（默认10秒）</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>返回服务器响应内容，失败或被熔断时返回null</returns>
        public static async Task<string> PostWithRetryAsync(
            string uri,
            Dictionary<string, string> headers,
            string content,
            int timeoutSeconds = 10,
            CancellationToken cancellationToken = default)
        {
            // 检查熔断状态
            if (!_circuitBreaker.AllowRequest())
            {
                return null;
            }

            // 根据Header中的Content-Type选择媒体类型
            string mediaType = GetMediaType(headers);

            // 创建带逻辑组合超时的两个CancellationTokenSource
            using CancellationTokenSource timeoutCts = new CancellationTokenSource(timeoutSeconds * 1000);
            // This is called with the current time, so the elapsed time is near zero and every
            // call waits one second. timeoutCts is already counting, so with the default 10 s
            // about 9 s remain for the send. A cancellation during this wait throws out of the
            // method without recording a failure.
            await WaitIfNeeded(DateTime.Now, cancellationToken);
            using CancellationTokenSource compositeCts = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                timeoutCts.Token);
            using CancellationTokenSource breakerCts = CancellationTokenSource.CreateLinkedTokenSource(
                _circuitBreakerCts.Token,
                compositeCts.Token);
            try
            {
                // breakerCts fires when the caller cancels, the timeout passes or the breaker
                // opens, whichever comes first.
                return await SendRequestAsync(uri, headers, content, mediaType, timeoutSeconds, breakerCts.Token);
            }
            catch
            {
                _circuitBreaker.RecordFailure();
            }
            // Reached for every failure: the catch records timeouts, cancellation, breaker
            // cancellation and non-2xx statuses alike on the breaker. There is one attempt only.
            return null;
        }

        /// <summary>
        /// 封装请求发送逻辑
        /// </summary>
        private static async Task<string> SendRequestAsync(
            string uri,
            Dictionary<string, string> headers,
            string content,
            string mediaType,
            int timeoutSeconds,
            CancellationToken cancellationToken)
        {
            // 每次创建新的HttpContent（避免内容重复使用问题）
            var httpContent = new StringContent(content, Encoding.UTF8, mediaType);
            Task<HttpResponseMessage> sendTask;
            using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
            {
                // mediaType sets the body's Content-Type; SendMessageAsync passes no Content-Type
                // header, so its JSON goes out as text/plain.
                request.Content = httpContent;
                // 添加自定义Header
                AddCustomHeaders(request, headers);
                using CancellationTokenSource sendTimeoutCts = new CancellationTokenSource(timeoutSeconds * 1000);
                using CancellationTokenSource sendCTS = CancellationTokenSource.CreateLinkedTokenSource(
                   cancellationToken,
                   sendTimeoutCts.Token);
                // A second timeout of the same length starts here, linked with the token passed
                // in, so the send is bounded by whichever expires first.
                sendTask = _httpClient.SendAsync(
                   request,
                   HttpCompletionOption.ResponseContentRead,
                   sendCTS.Token);

                // 使用带取消令牌的发送请求
                RegisterManualCancelToken(cancellationToken);
                var response = await sendTask.ConfigureAwait(false);

                // EnsureSuccessStatusCode throws HttpRequestException for any non-2xx status, so
                // the body of an error response is never read.
                response.EnsureSuccessStatusCode();
                // 记录成功
                _circuitBreaker.RecordSuccess();
                // Success is recorded before the body is read, so a failure while reading it
                // records a failure on top, and the call returns null.
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);


            }

        }
        /// <summary>
        /// 带熔断器、全局限流和自定义Header的图片上传POST封装（System.Net.Http实现）
        /// </summary>
        /// <param name="uri">请求地址</param>
        /// <param name="dataId">数据ID</param>
        /// <param name="filename">文件名</param>
        /// <param name="mimeType">MIME类型</param>
        /// <param name="fileBytes">文件字节数组</param>
        /// <param name="headers">自定义请求头</param>
        /// <param name="timeoutSeconds">单次请求超时（默认10秒）</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>返回服务器响应内容，失败或被熔断时返回null</returns>
        public static async Task<string> UploadWithRetryAsync(
            string uri,
            string dataId,
            string filename,
            string mimeType,
            byte[] fileBytes,
            Dictionary<string, string> headers = null,
            int timeoutSeconds = 10,
            CancellationToken cancellationToken = default)
        {
            // 检查熔断状态
            if (!_circuitBreaker.AllowRequest())
            {
                return null;
            }

            // 创建带逻辑组合超时的两个CancellationTokenSource
            using CancellationTokenSource timeoutCts = new CancellationTokenSource(timeoutSeconds * 1000);
            // Follows the same flow as PostWithRetryAsync; lastStartTime is the current time, so
            // this call also always waits one second first.
            DateTime lastStartTime = DateTime.Now;
            await WaitIfNeeded(lastStartTime, cancellationToken);
            using CancellationTokenSource compositeCts = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                timeoutCts.Token);
            using CancellationTokenSource breakerCts = CancellationTokenSource.CreateLinkedTokenSource(
                _circuitBreakerCts.Token,
                compositeCts.Token);

            try
            {
                // Uri.EscapeDataString percent-encodes the name so it can travel in a header; for
                // example, "a b.jpg" becomes "a%20b.jpg". A null filename throws
                // ArgumentNullException inside the try and counts as a failure.
                var encodedFilename = Uri.EscapeDataString(filename);
                return await UploadFileInternalAsync(
                    uri: uri,
                    dataId: dataId,
                    encodedFilename: encodedFilename,
                    mimeType: mimeType,
                    fileBytes: fileBytes,
                    headers: headers,
                    timeoutSeconds: timeoutSeconds,
                    cancellationToken: breakerCts.Token);
            }
            catch
            {
                _circuitBreaker.RecordFailure();
            }
            return null;
        }

        /// <summary>
        /// 封装实际的文件上传请求逻辑
        /// </summary>
        private static async Task<string> UploadFileInternalAsync(
            string uri,
            string dataId,
            string encodedFilename,
            string mimeType,
            byte[] fileBytes,
            Dictionary<string, string> headers,
            int timeoutSeconds,
            CancellationToken cancellationToken)
        {
            // ByteArrayContent gets no Content-Type here, and AddCustomHeaders skips any
            // Content-Type header it is given.
            var httpContent = new ByteArrayContent(fileBytes);
            Task<HttpResponseMessage> sendTask;

            using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
            {
                request.Content = httpContent;
                // Entries are added to a copy, so the caller's dictionary can be passed to the
                // next upload unchanged.
                headers = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
                // Dictionary.Add throws if the caller already supplied CIE-Data-Id or
                // CIE-file-name under the same key, and that exception ends as a recorded failure.
                if (!string.IsNullOrWhiteSpace(dataId))
                    headers.Add("CIE-Data-Id", dataId);
                headers.Add("CIE-file-name", encodedFilename);
                // 添加自定义Header
                AddCustomHeaders(request, headers);

                using CancellationTokenSource sendTimeoutCts = new CancellationTokenSource(timeoutSeconds * 1000);
                using CancellationTokenSource sendCTS = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken,
                    sendTimeoutCts.Token);

                sendTask = _httpClient.SendAsync(
                    request,
                    HttpCompletionOption.ResponseContentRead,
                    sendCTS.Token);

                RegisterManualCancelToken(cancellationToken);
                var response = await sendTask.ConfigureAwait(false);

                response.EnsureSuccessStatusCode();
                _circuitBreaker.RecordSuccess();

                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            
        }

        /// <summary>
        /// Waits one second whenever lastStartTime is less than a second ago, and never when it is
        /// null. The delay honours the token and throws TaskCanceledException when cancelled.
        /// </summary>
        private static async Task WaitIfNeeded(
            DateTime? lastStartTime,
            CancellationToken cancellationToken)
        {
            if (lastStartTime != null)
            {
                if ((DateTime.Now - lastStartTime.Value).TotalSeconds < 1)
                {
                    await Task.Delay(1000, cancellationToken);
                }
            }
        }

        /// <summary>
        /// 根据Header获取媒体类型
        /// </summary>
        private static string GetMediaType(Dictionary<string, string> headers)
        {
            // Example: "application/json; charset=utf-8" yields "application/json". No headers, or
            // no Content-Type key under the dictionary's own comparer, yields "text/plain".
            if (headers == null) return "text/plain";
            if (headers.TryGetValue("Content-Type", out string contentType))
            {
                // 处理Content-Type可能包含charset的情况
                return contentType.Split(';')[0].Trim();
            }

            return "text/plain";
        }

        /// <summary>
        /// 添加自定义请求头（线程安全）
        /// </summary>
        private static void AddCustomHeaders(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            if (headers == null) return;

            foreach (var header in headers)
            {
                // 特殊处理Content-Type（已在content中设置）
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    continue;

                // TryAddWithoutValidation accepts values such as "Joint org:sig" without format
                // checks, and it returns false instead of throwing for a header the request
                // collection cannot hold. Content-Type is skipped because the content already
                // carries it.
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        /// <summary>
        /// 更健壮的关闭方法
        /// </summary>
        public static void Shutdown()
        {
            // 停止接受新请求
            _httpClient.CancelPendingRequests();
            // The token source is cancelled but not replaced. Until the breaker next opens, every
            // new call links to a cancelled token, fails at once and counts toward the threshold.
            _circuitBreakerCts.Cancel();
        }
    }
}
