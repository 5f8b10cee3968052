/// <summary>
/// Sets isDone on the context, which blocks later non-looped tips, then shows the HintTip guide
/// with the message the condition stored.
/// </summary>
public class ShowHintTipTriggerAction : TriggerBaseAction
{
    public ShowHintTipTriggerAction()
    {

    }

    public override void Done(TriggerBaseContext ctx)
    {
        ShowHintTipTriggerContext context = ctx as ShowHintTipTriggerContext;
        context.isDone = true;
        GuideController.instance.Show(Guide.GuideType.HintTip, new HintTipGuideContext(){message=context.message});
    }
}
