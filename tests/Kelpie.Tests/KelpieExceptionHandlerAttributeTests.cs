/*
 * Runs KelpieExceptionHandlerAttribute on bare exception contexts. Each Kelpie exception must
 * become an ObjectResult with its status code and an ErrorData that carries the message; any other
 * exception must leave Result null.
 */
using ErrorHandler.Abstractions;
using Kelpie.Abstractions.Exceptions;
using Kelpie.AspNet.ApiControllers;
using Kelpie.AspNet.Attributes;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging.Abstractions;

namespace Kelpie.Tests
{
    public class KelpieExceptionHandlerAttributeTests
    {
        private static ExceptionContext Handle(Exception exception)
        {
            // A default HttpContext and empty route and action data are enough for OnException,
            // and the filter list can be empty.
            var context = new ExceptionContext(new ActionContext(new DefaultHttpContext(), new RouteData(), new ActionDescriptor()), [])
            {
                Exception = exception,
            };
            new KelpieExceptionHandlerAttribute(NullLogger<KelpieController>.Instance).OnException(context);
            return context;
        }

        [Fact]
        public void KelpieExceptionsGetTheirStatusCodeAndMessageOthersAreLeftUnhandled()
        {
            (Exception Exception, int StatusCode)[] cases =
            [
                (new BadRequestKelpieException("bad"), 400),
                (new UnauthorizedKelpieException("who"), 401),
                (new ForbiddenKelpieException("no"), 403),
                (new FatalErrorKelpieException("fatal"), 500),
            ];

            // Example: BadRequestKelpieException("bad") must give status 400 with
            // ErrorData.Message "bad".
            foreach (var (exception, statusCode) in cases)
            {
                var result = Assert.IsType<ObjectResult>(Handle(exception).Result);
                Assert.Equal(statusCode, result.StatusCode);
                Assert.Equal(exception.Message, Assert.IsType<ErrorData>(result.Value).Message);
            }

            // Result stays null, so the exception is left to the rest of the pipeline.
            Assert.Null(Handle(new InvalidOperationException("other")).Result);
        }
    }
}
