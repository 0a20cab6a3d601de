// Stand-in for the VoodooSauce SDK (Voodoo): the cross-promo asset model, only named as a callback parameter type.
public class AssetModel
{
}
