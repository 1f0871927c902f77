namespace RENRITIA.DMComponent
{
}
