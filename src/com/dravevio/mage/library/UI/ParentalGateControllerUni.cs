/*
 * Question-and-answer parental gate. Awake shows one of three question renderers at random and
 * deals three answer objects from a pool into the three answer slots in random order.
 * SelectAnswer, called by the answer buttons, compares the chosen answer with the expected one,
 * raises success or rejection once, and destroys the gate. OnDestroy clears the view-mode bit and
 * re-enables TouchKit recognizers.
 */
using UnityEngine;

[DisallowMultipleComponent()]
public class ParentalGateControllerUni : BaseParentalGateController
{
	const int CountVariant = 3;

	public GameObject question;
	public GameObject answers;
	public GameObject answersPool;

	string _answer = null;

	bool _answerDone = false;

	public void SelectAnswer(string answer)
	{
		// _answerDone lets only the first answer count; repeated taps while the object awaits
		// destruction are ignored.
		if (_answerDone || _isDestroying)
			return;

		MgAudioHelper.Click();
		_answerDone = true;
		if (answer == _answer) {
			OnParentalGateSuccess(this);
		} else {
			OnParentalGateReject(this);
		}

		Destroy(this.gameObject);
	}

	#region Unity API

	void Awake()
	{
		// для смещения рандома на каждом кадре
		Random.seed = (int)(Time.time * 1000);

		AppState.Instance.UIViewMode |= MageAppUIViewMode.ParentalGateView;

		if (question == null)
			question = this.gameObject.FindChild("question");

		if (answers == null)
			answers = this.gameObject.FindChild("answers");

		if (answersPool == null)
			answersPool = this.gameObject.FindChild("answersPool");

		int vQuestionIndex = Random.Range(0, CountVariant);

		GameObject vQuestionObject = question.transform.GetChild(vQuestionIndex).gameObject;
		vQuestionObject.GetComponent<Renderer>().enabled = true;
		// The expected answer is the last character of the chosen question object's name.
		// SelectAnswer compares it with the submitted answer name.
		_answer = vQuestionObject.name.Substring(vQuestionObject.name.Length - 1, 1);

		Vector3 vPosition = new Vector3(0f, 0f, -0.1f);
		for (int i=0; i<CountVariant; i++) {

			GameObject vAnswerObject = answers.transform.GetChild(i).gameObject;
			// Reparenting removes the chosen child from the pool, so the range shrinks with it:
			// three candidates at i=0, two at i=1 and the last one at i=2. This gives a random
			// order with each answer used once.
			vAnswerObject = answersPool.transform.GetChild(Random.Range(0, CountVariant - i)).gameObject;
			vAnswerObject.transform.parent = answers.transform.GetChild(i);

			vAnswerObject.transform.localPosition = vPosition;
			vAnswerObject.transform.localScale = Vector3.one;
			vAnswerObject.GetComponent<Renderer>().enabled = true;
		}
		TouchKit.enabledGestureRecognizers(false);
	}

	void OnDestroy()
	{
		AppState.Instance.UIViewMode &= ~MageAppUIViewMode.ParentalGateView;
		TouchKit.enabledGestureRecognizers(true);
	}
	#endregion
}
