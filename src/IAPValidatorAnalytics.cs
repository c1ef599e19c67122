/*
 * Records the outcome of the latest in-app purchase validation. It reads three running counters
 * from PlayerPrefs, which default to zero when absent, and increments the one matching
 * Validator.ValidationResult before writing it back. It then sends an event labeled with the
 * outcome and all three counts, and returns whether validation succeeded.
 */
using AlleTro;
using AlleTro.IAPValidator;

public static class IAPValidatorAnalytics {

    // Use this to log the validation result to Google Analytics
    public static bool LogValidationResult(string purchaseName)
    {
        //Fetch the number of successes, fails and other problems from playerprefs
        int numberOfSuccess = UnityEngine.PlayerPrefs.GetInt("counterValidated");
        int numberOfFails = UnityEngine.PlayerPrefs.GetInt("counterNoValidated");
        int numberOfServerFails = UnityEngine.PlayerPrefs.GetInt("counterServerFailed");

        //Log the attempt
        string label = string.Empty;
        if( Validator.ValidationResult == Validator.Result.ValidationSucceded )
        {
            label = "V";
            numberOfSuccess++;
            UnityEngine.PlayerPrefs.SetInt("counterValidated", numberOfSuccess);
        }
        else if( Validator.ValidationResult == Validator.Result.ValidationFailed )
        {
            label = "NV";
            numberOfFails++;
            UnityEngine.PlayerPrefs.SetInt("counterNoValidated", numberOfFails);
        }
        else
        {
            // Any result other than succeeded or failed is counted as a server failure.
            label = "SF";
            numberOfServerFails++;
            UnityEngine.PlayerPrefs.SetInt("counterServerFailed", numberOfServerFails);
        }
        // For example, a third success after one failure and no server failures gives V_3_1_0.
        label = label + "_" + numberOfSuccess + "_" + numberOfFails + "_" + numberOfServerFails;
        Bridge.logEventGoogleAnalytics("Purchase", purchaseName, label, null);

        UnityEngine.Debug.Log("********************************* ValidationResult: " + Validator.ValidationResult.ToString() + " *********************************");

        return (Validator.ValidationResult == Validator.Result.ValidationSucceded);
    }
}
