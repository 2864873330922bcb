/*
 * Contract that turns a string resource into a DateTime.
 */
using System;

namespace WelbeVel.Services.Api
{
    public interface IDateTimeParser
    {
        DateTime ParseDate(string resource);
    }
}
