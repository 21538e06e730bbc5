/*
 * Lists the toast scenarios that SetScenario maps to toolkit values.
 */
namespace PandA.Toast
{
    public enum Scenario
    {
        Default,
        Alarm,
        Reminder,
        IncomingCall
    }
}
