/*
 * Test scene that drives the shared FirebaseConnection singleton from UI fields and buttons. Start
 * subscribes to its output event and then creates and signs in a user. Button handlers forward
 * parsed field values or fixed credentials. OnDestroy removes the listener, so the singleton keeps
 * no reference to a destroyed scene object.
 */
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;

public class FirebaseTestSceneLogic : MonoBehaviour {
	public InputField xpInput;
	public InputField ticketsInput;
    public InputField nameInput;
    public Text output;

	void Start () {
        if (FirebaseConnection.Instance != null)
		{
			Debug.Log("FirebaseStarted");
		}
        FirebaseConnection.Instance._onFirebaseOutputEvent.AddListener(OnOutputChanged);
        xpInput.text = "0";
		ticketsInput.text = "0";
		// Does nothing if Firebase has not finished initializing, and nothing here retries it.
		FirebaseConnection.Instance.CreateAndSignInUser("testName");
	}

    /// <summary>
    /// Turns any non-digit into '\0': '7' stays '7', while 'a' becomes '\0'.
    /// </summary>
    char ValidateAsDigit(char charToValidate)
    {
        if (!char.IsDigit(charToValidate))
        {
            charToValidate = '\0';
        }
        return charToValidate;
    }
    
	public void SetXP()
	{
		int amount;
		// Text that is not a valid int, such as "12a" or a value past int.MaxValue, fails TryParse
		// and sends nothing.
		if (int.TryParse(xpInput.text, out amount))
		{
			FirebaseConnection.Instance.SetUserXP(amount);
		}
	}

	public void SetTickets()
	{
		int amount;
		if (int.TryParse(ticketsInput.text, out amount))
		{
			FirebaseConnection.Instance.SetUserTickets(amount);
		}
    }

    public void SetName()
    {
        FirebaseConnection.Instance.SetUserName(nameInput.text);
    }

    public void SignInAnanymously()
    {
        FirebaseConnection.Instance.SignInAnonymously();
    }

    public void SignOut()
    {
        FirebaseConnection.Instance.SignOut();
    }

    public void ReadUserData()
    {
        FirebaseConnection.Instance.ReadUserData();
    }

    public void ClaimAnonymousAccount()
    {
        FirebaseConnection.Instance.ClaimAnonymousAccount("tester@example.com", "YOUR_TEST_PASSWORD");
    }

    public void SignInWithEmailPassword()
    {
        FirebaseConnection.Instance.SignInEmailAndPassword("tester@example.com", "YOUR_TEST_PASSWORD");
    }
	
    public void RaedGameVersion()
    {
        FirebaseConnection.Instance.ReadLatestGameVersion();

    }
    
	public void OnOutputChanged(string newData)
    {
        Debug.Log("new data!! "+newData);

        if(newData != null)
        {
            output.text = newData;
        }
    }

    private void OnDestroy()
    {
        FirebaseConnection.Instance._onFirebaseOutputEvent.RemoveListener(OnOutputChanged);
    }
}
