/*
 * Turns exceptions thrown by Kelpie controller actions into HTTP responses. The four Kelpie
 * exception types are logged and answered with an ErrorData body and a matching status code. Any
 * other exception is left untouched for the rest of the pipeline. KelpieController applies it
 * through ServiceFilter, so the filter and its logger come from dependency injection.
 */
using ErrorHandler.Abstractions;
using Kelpie.Abstractions.Exceptions;
using Kelpie.AspNet.ApiControllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using System;

namespace Kelpie.AspNet.Attributes
{
    /// <summary>
    /// Attribut de filtrage des exceptions pour les erreurs Kelpie.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class KelpieExceptionHandlerAttribute(ILogger<KelpieController> logger) : ExceptionFilterAttribute
    {
        private readonly ILogger<KelpieController> m_Logger = logger;

        /// <summary>
        /// Intercepter les exceptions.
        /// </summary>
        public override void OnException(ExceptionContext context)
        {
            // These are the default status and body. Each matched case keeps the exception message
            // as the body, and the fatal case rebuilds the same body explicitly.
            var statusCode = StatusCodes.Status500InternalServerError;
            ErrorData errorData = new(context.Exception.Message, true);

            // Type patterns are tested top to bottom, so if one of these exception types derives
            // from another, the first case listed wins.
            switch (context.Exception)
            {
                case BadRequestKelpieException badRequestException:
                    m_Logger.LogError(badRequestException, badRequestException.Message);
                    statusCode = StatusCodes.Status400BadRequest;
                    break;

                case UnauthorizedKelpieException unauthorizedKelpieException:
                    m_Logger.LogError(unauthorizedKelpieException, unauthorizedKelpieException.Message);
                    statusCode = StatusCodes.Status401Unauthorized;
                    break;

                case ForbiddenKelpieException forbiddenKelpieException:
                    m_Logger.LogError(forbiddenKelpieException, forbiddenKelpieException.Message);
                    statusCode = StatusCodes.Status403Forbidden;
                    break;

                case FatalErrorKelpieException fatalErrorKelpieException:
                    m_Logger.LogError(fatalErrorKelpieException, fatalErrorKelpieException.Message);
                    errorData = new ErrorData(fatalErrorKelpieException.Message, true);
                    statusCode = StatusCodes.Status500InternalServerError;
                    break;

                default:
                    // Returning without setting Result leaves the exception unhandled. Nothing is
                    // logged here, and other filters or the framework decide the response.
                    return;
            }

            // Assigning Result marks the exception as handled in MVC's exception-filter stage, and
            // errorData is written with the chosen status code.
            context.Result = new ObjectResult(errorData)
            {
                StatusCode = statusCode,
            };
        }
    }
}
