/*
 * Wraps HttpWebRequest for outgoing calls and shapes ASP.NET replies for incoming ones. The
 * outgoing helpers build a request, send it and decode the body as UTF-8: a multipart upload, a
 * form or raw post, an XML post with an optional client certificate, a GET that follows Location
 * headers, or a file download. The reply helpers wrap payloads in RespState<T> JSON and pass them
 * through one private writer. That writer clears the response, sets the content type and encoding,
 * and can end the request. AJAX detection decides between JSON and text bodies, and between JSON
 * and real redirects. The XML-post and GET helpers change ServicePointManager settings, which are
 * shared across the application domain.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Threading;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
namespace Mirorel.Web
{
    /// <summary>
    /// Stateless static helpers; the only shared state they touch is the static ServicePointManager
    /// configuration.
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// Sends one multipart/form-data POST holding every field of data, then a single file part
        /// named file0, and returns the response body as UTF-8 text. When hasContentLength is true,
        /// the body is read into a buffer sized by the Content-Length header. Otherwise it is read
        /// in steps that grow by 1024 bytes.
        /// </summary>
        public static string HttpPostFile(string url, string file, NameValueCollection data,bool hasContentLength = true)
        {
            // The tick count in hex makes the boundary differ from call to call; it must not occur
            // inside any field value or the file bytes, since the server splits parts on it.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // The leading CRLF ends the previous part's content, so each part and the closing
            // boundary start on a new line. For the first part this emits an empty preamble line.
            byte[] beginBoundary = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            // Closing delimiter with the trailing -- that marks the end of the multipart body.
            byte[] endBoundary = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            HttpWebRequest wr = WebRequest.Create(url) as HttpWebRequest;
            wr.Method = "Post";
            wr.ContentType = "multipart/form-data; boundary=" + boundary;
            wr.KeepAlive = true;
            // Sends the credentials of the identity the process runs as, for servers that ask for
            // Windows authentication.
            wr.Credentials = System.Net.CredentialCache.DefaultCredentials;
            
            using (var postStream = wr.GetRequestStream())
            {
                string formDataFormat = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                if (data != null)
                {
                    // Each key becomes its own part with no Content-Type line; if a key holds
                    // several values, the indexer returns them comma-joined as one value.
                    foreach (string key in data.Keys)
                    {
                        postStream.Write(beginBoundary, 0, beginBoundary.Length);
                        string formItem = string.Format(formDataFormat, key, data[key]);
                        byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                        postStream.Write(formItemBytes, 0, formItemBytes.Length);
                    }
                }

                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                byte[] buffer = new byte[4096];
                int bytesRead = 0;

                postStream.Write(beginBoundary, 0, beginBoundary.Length);
                // Only the file name, not its directory, is sent as filename, and the part name is
                // fixed at file0, so the receiving side must read that field.
                string header = string.Format(headerTemplate, "file0", Path.GetFileName(file));
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                postStream.Write(headerbytes, 0, headerbytes.Length);
                using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {

                    // Copies the file in 4096-byte chunks, so the whole file is never held in
                    // memory at once.
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        postStream.Write(buffer, 0, bytesRead);
                        // For files over 1 MiB (1048576 bytes), a full collection is forced after
                        // every chunk; a 3 MiB file triggers 768 collections.
                        if (fileStream.Length > 1024 * 1024) GC.Collect();
                    }
                }
                // Add the end of the request.  Start with a newline
                
                postStream.Write(endBoundary, 0, endBoundary.Length);
                postStream.Flush();
                postStream.Close();
                postStream.Dispose();
            }

            // GetResponse throws WebException for error status codes, so error bodies never come
            // back through this method's return value.
            HttpWebResponse resp = wr.GetResponse() as HttpWebResponse;
            byte[] result;
            int byteRead = 0, len = 0;
            if (hasContentLength)
            {
                // ContentLength is -1 when the server sends no Content-Length header, and a
                // negative array size throws here; responses without that header need
                // hasContentLength set to false.
                result = new byte[resp.ContentLength];
                using (var stream = resp.GetResponseStream())
                {
                    
                    int start = 0;
                    // Read may return fewer bytes than asked, so start advances until the buffer
                    // is full; a zero read before that means the stream ended early and raises
                    // EndOfStreamException.
                    while (start < result.Length)
                    {
                        byteRead = stream.Read(result, start, result.Length - start);
                        if (byteRead == 0) throw new EndOfStreamException();
                        start += byteRead;
                    }
                    stream.Dispose();
                }
                resp.Close();
                resp = null;
                return Encoding.UTF8.GetString(result);
            }

            // Without a known length, the buffer starts at 1024 bytes and grows by 1024 after each
            // non-empty read. Take a 1500-byte body read as 1024 then 476 bytes: len becomes 1024
            // and the buffer 2048, then len 1500 and the buffer 3072. A zero read then stops the
            // loop, and 1500 bytes are decoded.
            result = new byte[1024];
            using (var stream = resp.GetResponseStream())
            {
                while (true)
                {
                    byteRead = stream.Read(result, len, result.Length - len);
                    // len is added before the zero check; a zero read adds nothing, so the total
                    // stays right.
                    len += byteRead;
                    if (byteRead == 0) break;
                    Array.Resize(ref result, result.Length + 1024);
                }
                stream.Dispose();
            }
            
            resp.Close();
            resp = null;
            // Only the first len bytes are decoded, so the unused tail of the buffer adds no NUL
            // characters.
            return Encoding.UTF8.GetString(result, 0, len);
        }

        /// <summary>
        /// Posts content as a string body and returns the response as UTF-8 text, using the same
        /// two reading strategies as HttpPostFile. The StreamWriter uses its default UTF-8
        /// encoding, which matches the charset in the default content type.
        /// </summary>
        public static string HttpPost(string url, string content, bool hasContentLength = true, bool autoUrlEncode = true,string contentType = null)
        {          
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "Post";
            request.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
            // A non-empty contentType replaces the default entirely, including its charset.
            if (!string.IsNullOrEmpty(contentType)) request.ContentType = contentType;
            StreamWriter sw = new StreamWriter(request.GetRequestStream());
            if (!autoUrlEncode) sw.Write(content);
            else sw.Write(FixSpecificalCharacters(content));
            // Flush pushes the buffered text into the request stream before GetResponse sends the
            // request.
            sw.Flush();

            HttpWebResponse resp = request.GetResponse() as HttpWebResponse;
            byte[] result;
            int byteRead = 0,len = 0;
            if (hasContentLength)
            {
                result = new byte[resp.ContentLength];
                using (var stream = resp.GetResponseStream())
                {

                    int start = 0;
                    while (start < result.Length)
                    {
                        byteRead = stream.Read(result, start, result.Length - start);
                        if (byteRead == 0) throw new EndOfStreamException();
                        start += byteRead;
                    }
                    stream.Dispose();
                }
                resp.Close();
                resp = null;
                return Encoding.UTF8.GetString(result);
            }
            
            result = new byte[1024];
            using (var stream = resp.GetResponseStream())
            {
                while (true)
                {
                    byteRead = stream.Read(result, len, result.Length - len);
                    len += byteRead;
                    if (byteRead == 0) break;
                    Array.Resize(ref result, result.Length + 1024);
                }
                stream.Dispose();
            }
            resp.Close();
            resp = null;
            return Encoding.UTF8.GetString(result, 0, len);
        }
        /// <summary>
        /// Sends a GET and returns the UTF-8 body, following a Location header by calling itself
        /// with the new address.
        /// </summary>
        public static string HttpGet(string url)
        {
            
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "Get";
                        
            string msg;
            try
            {
                HttpWebResponse resp = request.GetResponse() as HttpWebResponse;
                var loca = resp.Headers["Location"];
                // Any response that carries a Location header is treated as a redirect, whatever
                // its status code.
                if (!string.IsNullOrEmpty(loca))
                {
                    if (!loca.StartsWith("http://") && !loca.StartsWith("https://"))
                    {
                        Uri uri = new Uri(loca);
                        loca = uri.Host + loca;
                    }

                    // The check compares only with this call's URL, so it catches a target that
                    // repeats the current address but not one from an earlier step of the chain.
                    if (loca == url) throw new Exception("检测到循环重定向");

                    return HttpGet(loca);
                }
                using (var stream = resp.GetResponseStream())
                {
                    StreamReader sr = new StreamReader(stream, Encoding.UTF8);
                    msg = sr.ReadToEnd();
                }
                resp.Close();

            }
            catch (Exception ex)
            {

                // Rethrows unchanged, so callers see the original exception and stack trace.
                throw;
            }

            return msg;
        }

        public static void ResponseJSON(string json, HttpResponse response, bool endResp = false)
        {
            ResponseString(json, true, response, endResp);
        }

        public static void ResponseText(string text, HttpResponse response, bool endResp = false)
        {
            ResponseString(text, false, response, endResp);
        }

        /// <summary>
        /// Shared writer for JSON and text replies. Clear discards anything already buffered so
        /// that str is the whole body, and the content type and UTF-8 encoding are set before
        /// writing.
        /// </summary>
        private static void ResponseString(string str, bool isJson, HttpResponse response, bool endResp = false)
        {
            response.Clear();
            response.ContentType = isJson ? "application/json" : "text/plain";
            response.ContentEncoding = Encoding.UTF8;
            response.Write(str);
            // Response.End stops the request by throwing ThreadAbortException, which is caught
            // here; any other failure while flushing or ending is ignored too, so callers never
            // see an error from this step.
            if (endResp)
            {
                try
                {
                    response.Flush();
                    response.End();
                }
                catch(ThreadAbortException) { }
                catch { }
            }
        }

        public static void ResponseStateResult<T>(RespState<T> state, HttpResponse response, bool endResp = false)
        {
            // A null state writes nothing and leaves the response untouched.
            if (state == null) return;
            ResponseJSON(state.ToString(), response, endResp);
        }

        public static void ResponseStateResult<T>(T data, HttpResponse response, bool endResp = false, Func<string,string> filter = null)
        {
            ResponseStateResult<T>(data, "", response, endResp,filter);
        }

        public static void ResponseStateResult<T>(T data,string msg, HttpResponse response, bool endResp = false, Func<string, string> filter = null)
        {
            // Success replies always carry code 0; msg is empty when it comes through the overload
            // without it.
            var resp = new RespState<T> { code = 0, data = data,msg = msg };
            // filter receives the serialized JSON and its return value is written instead, so the
            // text can be rewritten after serialization.
            if (filter == null)
                ResponseJSON(resp.ToString(), response, endResp);
            else ResponseJSON(filter(resp.ToString()), response, endResp);
        }

        public static void ResponseErrorStateResult<T>(int code, string msg, HttpResponse response, bool endResp = false)
        {
            ResponseJSON(RespState<T>.BuildErrorRespState(code, msg).ToString(), response, endResp);
        }

        /// <summary>
        /// Same as the overload above, but attaches data to the error state before writing.
        /// </summary>
        public static void ResponseErrorStateResult<T>(int code, string msg, T data,HttpResponse response, bool endResp = false)
        {
            var state = RespState<T>.BuildErrorRespState(code, msg);
            state.data = data;
            ResponseJSON(state.ToString(), response, endResp);
        }

        /// <summary>
        /// Supports JSONP. When the request has a value under callbackKey, the JSON is wrapped as a
        /// function call and sent as text/plain; with callback=cb the body becomes cb({...}).
        /// Otherwise plain JSON is written. Neither path ends the response.
        /// </summary>
        public static void DoResponse<T>(this HttpContext context, RespState<T> resp, string callbackKey = "callback")
        {
            string callback = context.Request[callbackKey];
            if (string.IsNullOrEmpty(callback))
            {
                ResponseStateResult(resp, context.Response, false);
            }
            else
            {
                ResponseText(callback + "(" + resp.ToString() + ")", context.Response);
            }
        }

        public static void ResponseError(this HttpContext context,int code, string msg)
        {
            RespState<string> resp = new RespState<string>() { code = code, msg = msg };
            DoResponse(context, resp);
        }

        public static void ResponseSuccess<T>(this HttpContext context, T data)
        {
            // Only data is set, so code and msg keep whatever defaults RespState gives them.
            RespState<T> resp = new RespState<T>() { data = data };
            DoResponse(context, resp);
        }

        public static void InvalidRequest(this HttpContext context)
        {
            // 406 goes into the JSON code field; the HTTP status of the response is not changed.
            ResponseError(context, 406, "Not acceptable");
        }

        /// <summary>
        /// Accepts a server certificate only when chain and name checks report no errors.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Posts xml as text/xml with a timeout in milliseconds and returns the trimmed UTF-8
        /// response, or an empty string if the thread was aborted.
        /// </summary>
        public static string PostXml(string xml, string url, int timeoutMS, string x509certPath="", string x509certPwd="")
        {
           GC.Collect();
           string result = "";
           HttpWebRequest webrequest = null;
           HttpWebResponse webreponse = null;
           try
           {
               //设置最大连接数
               ServicePointManager.DefaultConnectionLimit = 200;
               //设置https验证方式
               if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
               {
                   // This callback and the connection limit of 200 set above are static
                   // ServicePointManager settings, so they apply to other HTTPS requests in the
                   // application domain, not only this one.
                   ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
               }

               webrequest = (HttpWebRequest)WebRequest.Create(url);
               webrequest.Method = "POST";
               webrequest.Timeout = timeoutMS;
               webrequest.ContentType = "text/xml";
               //如果需要POST数据  
               byte[] bytes = Encoding.UTF8.GetBytes(xml);
               // ContentLength comes from the encoded byte count, not the string length, because
               // UTF-8 can use several bytes per character.
               webrequest.ContentLength = bytes.Length;

               //添加证书
               if (!string.IsNullOrEmpty(x509certPath) && !string.IsNullOrEmpty(x509certPwd))
               {
                   // A client certificate is attached only when both path and password are
                   // non-empty; a certificate file given without a password is not loaded.
                   X509Certificate2 cert = new X509Certificate2(x509certPath, x509certPwd);
                   webrequest.ClientCertificates.Add(cert);
               }

               Stream reqStream = webrequest.GetRequestStream();
               reqStream.Write(bytes, 0, bytes.Length);
               reqStream.Close();

               webreponse = (HttpWebResponse)webrequest.GetResponse();
               StreamReader sr = new StreamReader(webreponse.GetResponseStream(), Encoding.UTF8);
               // Trim strips surrounding whitespace from the response text before it is returned.
               result = sr.ReadToEnd().Trim();
               sr.Close();
           }
           catch (System.Threading.ThreadAbortException threx)
           {
               // ResetAbort cancels the abort, so the thread keeps running and the method returns
               // the empty result. Other exceptions reach the caller after the finally block runs.
               System.Threading.Thread.ResetAbort();
           }
           finally
           {
               // Closing the response and aborting the request in finally releases the connection
               // whether the call succeeded or threw.
               if (webreponse != null)
               {
                   webreponse.Close();
               }
               if (webrequest != null)
               {
                   webrequest.Abort();
               }
           }

           return result;
        }

        /// <summary>
        /// GET counterpart of PostXml, with the same global ServicePointManager changes, trimming
        /// and abort handling, but no timeout and no client certificate.
        /// </summary>
        public static string Get(string url)
        {
            GC.Collect();
            string result = "";
            HttpWebRequest webrequest = null;
            HttpWebResponse webreponse = null;
            try
            {
                //设置最大连接数
                ServicePointManager.DefaultConnectionLimit = 200;
                //设置https验证方式
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                }

                webrequest = (HttpWebRequest)WebRequest.Create(url);
                webrequest.Method = "GET";

                webreponse = (HttpWebResponse)webrequest.GetResponse();
                StreamReader sr = new StreamReader(webreponse.GetResponseStream(), Encoding.UTF8);
                result = sr.ReadToEnd().Trim();
                sr.Close();
            }
            catch (System.Threading.ThreadAbortException threx)
            {
                System.Threading.Thread.ResetAbort();
            }
            finally
            {
                if (webreponse != null)
                {
                    webreponse.Close();
                }
                if (webrequest != null)
                {
                    webrequest.Abort();
                }
            }

            return result;
        }

        public static bool IsAjaxRequest(this HttpRequest request)
        {
            // Exact, case-sensitive match on the header many AJAX libraries send; requests without
            // it are treated as ordinary page loads.
            return request.Headers["X-Requested-With"] == "XMLHttpRequest";
        }

        /// <summary>
        /// Fits the FormsAuthentication Authenticate event. Sets args.User from a forms ticket
        /// taken from the forms cookie or, only if that cookie is absent, from a ticket request
        /// value. Decryption errors and expired tickets leave args.User unset, and the principal
        /// gets no roles.
        /// </summary>
        public static void TicketFormsAuthentication_OnAuthenticate(HttpRequest request,FormsAuthenticationEventArgs args)
        {

            // A cookie that is present but cannot be decrypted does not fall back to the ticket
            // value, because the else branch is skipped.
            if (request.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName] != null)
            {
                FormsAuthenticationTicket ticket = null;
                try
                {
                    ticket = FormsAuthentication.Decrypt(request.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName].Value);
                }
                catch { }
                if (ticket != null && !ticket.Expired)
                    args.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(ticket.Name, "TicketAuth"), new string[] { });
            }
            else if (!string.IsNullOrEmpty(request.Params["ticket"]))
            {
                FormsAuthenticationTicket ticket = null;
                try
                {
                    // request.Params searches the query string, form, cookies and server
                    // variables, so the ticket can arrive through any of them.
                    ticket = FormsAuthentication.Decrypt(request.Params["ticket"]);
                }
                catch { }

                if (ticket != null && !ticket.Expired)
                {
                    args.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(ticket.Name, "TicketAuth"), new string[] { });
                }
            }
        }

        /// <summary>
        /// AJAX requests get JSON with code 302 and the target URL in data rather than a redirect
        /// status; other requests get a real redirect. Both branches end the response.
        /// </summary>
        public static void RedirectTo(this string url,HttpRequest request,HttpResponse response)
        {
            if (IsAjaxRequest(request))
            {
                ResponseStateResult(new RespState<string> { code = (int)HttpStatusCode.Redirect, msg = "redirect", data = url }, response, true);
            }
            else response.Redirect(url, true);
        }

        public static void BadRequest(HttpRequest request,HttpResponse response,bool endresp = false)
        {
            HttpErrorRequest(request, response, 400, "Bad Request", endresp);
        }

        public static void UnAuthRequest(HttpRequest request, HttpResponse response)
        {
            HttpErrorRequest(request, response, 401, "authenticated failed",false);
        }

        public static void UnAuthRequest(HttpContext context)
        {
            UnAuthRequest(context.Request, context.Response);
        }
        public static void NotAcceptableRequest(HttpRequest request, HttpResponse response)
        {
            HttpErrorRequest(request,response, 406, "Not acceptable",false);
        }

        /// <summary>
        /// Both branches send the same JSON error body, and only the content type differs:
        /// application/json for AJAX, text/plain otherwise. The HTTP status code is not taken from
        /// code.
        /// </summary>
        public static  void HttpErrorRequest(HttpRequest request,HttpResponse response, int code, string msg,bool endresp = false)
        {
            var state = RespState<object>.BuildErrorRespState(code, msg);
            if (IsAjaxRequest(request))
            {
                ResponseJSON(state.ToString(), response, endresp);
            }
            else ResponseText(state.ToString(), response, endresp);
        }
        /// <summary>
        /// Takes the caller's address from UserHostAddress, falling back to REMOTE_ADDR. Anything
        /// that is neither a dotted IPv4 address nor a parseable IPv6 address is replaced with
        /// 127.0.0.1.
        /// </summary>
        public static string GetClientHostAddress(HttpRequest request)
        {
            string result = request.UserHostAddress;
            if (String.IsNullOrEmpty(result))
            {
                result = request.ServerVariables["REMOTE_ADDR"];
            }
            IPAddress parsed;
            // IPv4 must pass IsIP's stricter pattern; IPAddress.TryParse only admits IPv6, since
            // it would also accept IPv4 forms such as a bare number.
            if (!string.IsNullOrEmpty(result) && (IsIP(result) || (IPAddress.TryParse(result, out parsed) && parsed.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)))
            {
                return result;
            }
            return "127.0.0.1";
        }

        public static bool IsIP(string ip)
        {
            // Each octet is 250-255, 200-249, or one to three digits below 200, so 255 passes and
            // 256 fails. Leading zeros such as 010 are accepted.
            return
              Regex.IsMatch(ip, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
        }

        /// <summary>
        /// Downloads remoteUrl to localPath and returns true on success. With allowExists true, an
        /// existing file counts as already downloaded and no request is made; with false, it is
        /// deleted and fetched again. Any failure closes the streams, deletes the partial file and
        /// returns false.
        /// </summary>
        public static bool HttpDownload(string remoteUrl, string localPath,bool allowExists = true)
        {
            if (allowExists && File.Exists(localPath)) return true;

            if (File.Exists(localPath)) File.Delete(localPath);
            FileStream fs = null;
            Stream stream = null;
            try
            {
                // FileShare.ReadWrite lets other handles open the file while it is being written.
                fs = new FileStream(localPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                HttpWebRequest webrequest = WebRequest.Create(remoteUrl) as HttpWebRequest;
                stream = (webrequest.GetResponse() as HttpWebResponse).GetResponseStream();

                byte[] bArr = new byte[1024];
                int iTotalSize = stream.Read(bArr, 0, bArr.Length);
                while (iTotalSize > 0)
                {
                    fs.Write(bArr, 0, iTotalSize);
                    iTotalSize = stream.Read(bArr, 0, bArr.Length);
                }
                fs.Close();
                fs.Dispose();
                
                stream.Close();
                stream.Dispose();
                return true;
            }
            catch
            {
                if (stream != null) stream.Close();
                if (fs != null) fs.Close();
                try { if (File.Exists(localPath)) File.Delete(localPath); } catch { }
                return false;
            }

        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it; disposing it also releases the
        /// underlying response.
        /// </summary>
        public static Stream GetRemoteFileStream(string remoteUrl)
        {
         
        
                HttpWebRequest webrequest = WebRequest.Create(remoteUrl) as HttpWebRequest;
               return (webrequest.GetResponse() as HttpWebResponse).GetResponseStream();
      
        }

        /// <summary>
        /// In form-urlencoded bodies a literal + decodes as a space, so it is escaped as %2B; for
        /// example a+b becomes a%2Bb. Null or empty input is returned as given.
        /// </summary>
        public static string FixSpecificalCharacters(string content)
        {
            if (string.IsNullOrEmpty(content)) return content;
            return content.Replace("+", "%2B");
        }
        /// <summary>
        /// 获取提交表单字符串
        /// </summary>
        /// <param name="postParameters"></param>
        /// <returns></returns>
        public static string ToForm(this NameValueCollection postParameters)
        {
            // Builds key=value pairs joined by &, escaping values with Uri.EscapeDataString but
            // leaving keys as they are. For a set to "x y" and b empty, the result is a=x%20y&b=.
            StringBuilder postData = new StringBuilder();
            // nAppend only marks that the first pair has been written; it never goes past 1.
            int nAppend = 0;

            foreach (string key in postParameters.Keys)
            {
                if (nAppend > 0)
                {
                    postData.AppendFormat(@"&{0}={1}", key, string.IsNullOrEmpty(postParameters[key]) ? "" : Uri.EscapeDataString(postParameters[key]));
                }
                else
                {
                    postData.AppendFormat(@"{0}={1}", key, string.IsNullOrEmpty(postParameters[key]) ? "" : Uri.EscapeDataString(postParameters[key]));
                    nAppend++;
                }
            }
            return postData.ToString();
        }


    }
}
