/*
 * Answer button for ParentalGateControllerUni. It submits the name of its first child as the
 * chosen answer and uses that child's Renderer as its render object.
 */
using UnityEngine;

public class ParentalGateSelectAnswer : BaseSelectedButtonWidget
{
	public GameObject parentalGateController;

	ParentalGateControllerUni _controller;

	protected override void DoAction()
	{
		// Does nothing when parentalGateController was unset or lacks the controller component.
		if (null != _controller)
			_controller.SelectAnswer(gameObject.transform.GetChild(0).gameObject.name);
	}

	private void TouchAction()
	{
		MgAudioHelper.Click();
		this.DoAction();
	}

	void Start()
	{
		if (null != parentalGateController)
			_controller = parentalGateController.GetComponent<ParentalGateControllerUni>();

		renderObject = gameObject.transform.GetChild(0).GetComponent<Renderer>();
	}
}
