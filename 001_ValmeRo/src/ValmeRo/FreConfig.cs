// There is important configurations what need to be set before compiling

namespace ValmeRo
{
/*******************************************************************/
// Check your developer license code
/*******************************************************************/

internal class FreConfig
{
    //*******************************************************************/
    // Add or complete developer license code.
    // If license code is not valid, the "Registration" dialog
    // with "License Key" will ber displayed next time.
    //*******************************************************************/

    public static string GetDeveloperSN()
    {
        // The developer serial number. If it is not valid, the registration dialog appears at the
        // next start.
        return "YOUR-DEVELOPER-SERIAL";
    }

    /*******************************************************************/
    //Change to Samples folder in your machine
    /*******************************************************************/
    public static string GetSamplesFolder()
    {
        // A fixed samples folder that must point to a real folder on the build machine.
        return @"c:\ardev\CymemexOCR\Samples";
    }
    //*******************************************************************/
}
}
