namespace UniSkin
{
    /// <summary>
    /// Passes the value of the named float item on to OnFloatChange; nothing while the skin has no
    /// such item.
    /// </summary>
    public class SkinItemApplicator_FloatBase : SkinItemApplicatorBase
    {
        protected override void OnSkinChange()
        {
            SkinItem_FloatBase item = GetSkinItem<SkinItem_FloatBase>(skinItemName);

            if (item != null)
            {
                OnFloatChange(item.GetFloat());
            }
        }

        protected virtual void OnFloatChange(float value)
        {
        }
    }
}
